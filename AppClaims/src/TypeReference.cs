using System;
using Newtonsoft.Json;

namespace App.Claims
{
	/// <summary>
	/// Should be used in place of <see cref="Type"/> as MyBravavel is a
	/// distributed codebase, meaning that you cannot trust types to 
	/// assignable due to and compiling against a different dll.
	/// </summary>
	public sealed partial class TypeReference : EntityBase<TypeReference>, IEquatable<TypeReference>
	{
		private string _typeName;

		private string _alias;

		public TypeReference() { }

		public TypeReference(IBackgroundJobHandler handler, string alias = null)
			: this(handler.ContainerLookup.AssemblyQualifiedName, alias)
		{

		}

		public TypeReference(string containerLookup, string alias = null)
			: this()
		{
			TypeName = containerLookup;
			Alias = alias;
			if (string.IsNullOrEmpty(TypeName))
			{
				throw new ArgumentException(
					"Cannot contain null/empty",
					nameof(containerLookup));
			}
		}

		/// <summary>
		/// The assembly qualified name of the type.
		/// </summary>
		public string TypeName { get => _typeName; set => _typeName = value; }

		public string Alias { get => _alias; set => _alias = value; }

		[JsonIgnore]
		public Type ResolvedType => !string.IsNullOrEmpty(TypeName)
									? Type.GetType(TypeName)
									: null;

		/// <summary>
		/// Only checks if the ids are equal.
		/// </summary>
		/// <param name="other">The type reference to check.</param>
		/// <returns>A <see cref="bool"/> depending on if both <see cref="EntityBase{T}.Id"/>
		/// are equal.</returns>
		public bool Equals(TypeReference other) => other != null && this.Id.Equals(other.Id);
	}
}
