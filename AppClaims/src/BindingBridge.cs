/*
 * Base for a link between a source and a target object that holds both only through weak
 * references, so either can be garbage-collected while linked; subclasses supply the change event,
 * detaching, and forced copying in each direction.
 */
using System;
using System.Runtime.CompilerServices;

namespace App.Claims {
    public abstract class BindingBridge {
        protected System.WeakReference SourceReference;
        protected System.WeakReference TargetReference;
        private BindingMode engine;
        public BindingMode Engine {
            get {
                return engine;
            }
            protected set {
                engine = value;
            }
        }
        public object Source {
            get {
                // Yields null both when no reference was set and when the object was collected, so
                // callers must check for null.
                if (SourceReference != null && SourceReference.IsAlive) {
                    return SourceReference.Target;
                }
                return null;
            }
        }
        public object Target {
            get {
                if (TargetReference != null && TargetReference.IsAlive) {
                    return TargetReference.Target;
                }
                return null;
            }
        }
        public abstract event EventHandler ValueChanged;
        public abstract void Detach();
        public abstract void ForceUpdateValueFromSourceToTarget();
        public abstract void ForceUpdateValueFromTargetToSource();
    }
}
