namespace App.Claims
{
	/// <summary>
	/// Class ServiceInfo.
	/// </summary>
	public sealed class ServiceInfo
	{
		/// <summary>
		/// ServiceCode and ServiceName are plain storage with no validation, so a zero code or a
		/// null name is kept as given.
		/// </summary>
		private int serviceCode;

		private string serviceName;

		/// <summary>
		/// Gets or sets the service code.
		/// </summary>
		public int ServiceCode {
			get {
				return serviceCode;
			}
			set {
				serviceCode = value;
			}
		}

		/// <summary>
		/// Gets or sets the service name.
		/// </summary>
		public string ServiceName {
			get {
				return serviceName;
			}
			set {
				serviceName = value;
			}
		}

	}
}
