using System;

namespace App.Claims
{
	public abstract class EntityBase<T> where T : EntityBase<T>
	{
		protected EntityBase() { }

		public Guid Id { get; set; }

		public int Version { get; set; }

		public DateTime CreatedAt { get; set; }

		public DateTime? ModifiedAt { get; set; }

		public DateTime? DeletedAt { get; set; }
	}
}
