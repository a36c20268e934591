using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Widget;
using App.Claims;
using Autofac;
using Stubs.Server;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("AppClaims.Tests.SessionChangingLast", "AppClaims.Tests")]

namespace AppClaims.Tests
{
    // The app as the device runs it, against the server in-process on a loopback port. The device and the app's
    // container are one per process, so every test that uses them is in these collections and they run one by one. The
    // tests that change the member's session for good are in the second, which runs after every other: the app clears it
    // before its update prompt, and a policy switch's refresh may key it to the other policy after the switch back;
    // it can't load again while sign-in waits at the membership stop (see the README).
    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }

    [CollectionDefinition("app, session changing")]
    public class SessionChangingCollection : ICollectionFixture<AppFixture>
    {
    }

    public sealed class SessionChangingLast : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
            => testCollections.OrderBy(c => c.DisplayName == "app, session changing");
    }

    public sealed class AppFixture
    {
        // Started once a process, for both collections.
        private static readonly Lazy<(ServerHost Server, NamedValue FirstDestination)> Started = new(() =>
        {
            var server = ServerHost.StartAsync(0, TextWriter.Null).GetAwaiter().GetResult();
            AppDomain.CurrentDomain.ProcessExit += (_, _) => server.Dispose();
            Device.Program.Start(new[] { "--data", Directory.CreateTempSubdirectory("app-claims-").FullName, "--server", server.BaseUrl });

            // The launcher activity asked first (the first-run route); asked again before any test runs.
            return (server, ContainerBootstrap.Container.Resolve<IStartupDestinationProvider>().GetStartupDestinationAsync().GetAwaiter().GetResult());
        });

        private static readonly object SignInLock = new object();
        private static string wrongPasswordScreen;
        private static int sessionsAfterWrongPassword;

        public AppFixture() => (Server, FirstDestination) = Started.Value;

        /// <summary>How long a test waits for the app to show what it expects: the tests run on a busy machine, side by side.</summary>
        public static readonly TimeSpan Patience = TimeSpan.FromMinutes(2);

        public ServerHost Server { get; }

        internal NamedValue FirstDestination { get; }

        /// <summary>Types the lines into the device, as a user would; returns what it printed.</summary>
        public string Run(params string[] lines)
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                foreach (var line in lines)
                {
                    Device.Program.Execute(line);
                }
            }
            finally
            {
                Console.SetOut(console);
            }

            return output.ToString();
        }

        /// <summary>
        /// Brings the device back to MainActivity with nothing over it, whatever an earlier test left there: a browser tab
        /// is closed with back, the dialogs and popups shown are dismissed, the activities over MainActivity finished.
        /// </summary>
        public void Reset()
        {
            if (Run("screen").StartsWith("browser:"))
            {
                Run("back");
            }

            Looper.MainLooper.Invoke(() =>
            {
                foreach (var (owner, _, _) in ActivityThread.Windows.ToList())
                {
                    (owner as Dialog)?.Dismiss();
                    (owner as PopupWindow)?.Dismiss();
                }

                ActivityThread.Stack.Where(a => a is not MainActivity).ToList().ForEach(a => a.Finish());
            });
            Run("wait");
        }

        /// <summary>What the sign-in form showed after a wrong password, and the sessions the server had then.</summary>
        public string WrongPasswordScreen => wrongPasswordScreen;

        public int SessionsAfterWrongPassword => sessionsAfterWrongPassword;

        /// <summary>
        /// Signs the seeded member in from the onboarding screen, once a process: a wrong password first, then the
        /// right one, until the member's membership is in the app's session. Sign-in then waits at a hidden string while
        /// it loads the membership (see the README), so the app can't sign in again in this process.
        /// </summary>
        public void SignIn()
        {
            lock (SignInLock)
            {
                if (wrongPasswordScreen != null)
                {
                    return;
                }

                Reset();
                Run("start route=onboarding", "wait", "tap btn_get_started", "wait", "item multi_option_listview 0", "wait",
                    "type username " + MemoryStore.TestUsername, "type password wrong", "tap submit", "wait");
                wrongPasswordScreen = Run("screen");
                sessionsAfterWrongPassword = Server.Store.Sessions.Count;
                Run("type password " + MemoryStore.TestPassword, "tap submit", "wait");
                var session = ContainerBootstrap.Container.Resolve<IMembershipSession>();
                SpinWait.SpinUntil(() => session.Membership != null, Patience);
                Reset();
            }
        }
    }

    // Stands in for a service the running app doesn't register: each call is handed to the given action.
    public class Fake : DispatchProxy
    {
        private Action<string, object[]> called;

        public static T Of<T>(Action<string, object[]> called = null)
        {
            var fake = Create<T, Fake>();
            ((Fake)(object)fake).called = called;
            return fake;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            called?.Invoke(method.Name, args);
            return method.ReturnType == typeof(Task<bool>) ? Task.FromResult(false) : method.ReturnType == typeof(Task) ? Task.CompletedTask : null;
        }
    }
}
