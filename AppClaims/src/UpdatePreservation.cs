/*
 * A sealed CertificatePinningMonitor subclass that only forwards its four lazy services to the
 * base. Two static methods report an Invalid and a Valid pinning outcome.
 */
using System;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
	internal sealed class UpdatePreservation : CertificatePinningMonitor
	{
		public UpdatePreservation(
			Lazy<ISessionService> sessionService,
			Lazy<IUserFeedbackService> userFeedbackService,
			Lazy<IExceptionLogger> exceptionLogger,
			Lazy<IMessenger> messenger)
			: base(
				sessionService,
				userFeedbackService,
				exceptionLogger,
				messenger)
		{
		}

		/// <summary>
		/// The Preserve attribute keeps these static members from being removed by the Android
		/// linker.
		/// </summary>
		[Android.Runtime.Preserve]
		public static void PreserveDoesNeedUpdate()
		{
			CertificatePinningMonitor.ReportPinningOutcome(CertificatePinningMonitor.PinningOutcome.Invalid);
		}

		[Android.Runtime.Preserve]
		public static void PreserveStartUpdateFlow()
		{
			CertificatePinningMonitor.ReportPinningOutcome(CertificatePinningMonitor.PinningOutcome.Valid);
		}
	}
}
