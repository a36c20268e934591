/*
 * Inflates a layout with a single text view. While the fragment is resumed, it fills that view
 * with a string resource and makes part of it a link that runs the view model's command to
 * download the medical certificate PDF. The link is removed on pause, and the text view is
 * disposed with the other Android references.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Bravavel.Mobile.MyBravavel.Droid;

namespace App.Claims
{
    public class MedicalCertificateFragment : BaseFragment<ProviderDetailsViewModel>
    {
        TextView healthShareAppText;

        public MedicalCertificateFragment()
        {
        }

        public MedicalCertificateFragment(nint p0, JniHandleOwnership p1)
            : base(p0, p1)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.medical_certificate_options_layout, container, false);

            // The null-conditional avoids an exception if inflation returns null; every later use
            // of the field checks it for null.
            this.healthShareAppText = view?.FindViewById<TextView>(Resource.Id.hsapp_text);
            return view;
        }

        /// <summary>
        /// No bindings are registered; the text and link are set up in OnResume instead.
        /// </summary>
        protected override void AttachBindings()
        {
        }

        public override void OnResume()
        {
            base.OnResume();

            if (this.healthShareAppText != null)
            {
                // The plain text is set again on every resume before the link is applied, which
                // pairs with the span removal in OnPause.
                this.healthShareAppText.Text = this.GetString(Resource.String.medical_certificate_options_text_2);

                SpannableTextExtensions.SetTextWithLink(this.healthShareAppText,
                    2131953273,
                    Resource.Color.white,
                    () =>
                    {
                        this.ViewModel.DownloadMedicalCertificatePdfCommand.Execute(null);
                    });
            }
        }

        public override void OnPause()
        {
            if (this.healthShareAppText != null)
            {
                SpannableTextExtensions.RemoveClickableSpans(this.healthShareAppText);
            }

            base.OnPause();
        }

        protected override void ReleaseAndroidReferences()
        {
            if (this.healthShareAppText != null)
            {
                // The view is disposed and nulled before the base release, so later lifecycle
                // calls see null and skip it.
                this.healthShareAppText.Dispose();
                this.healthShareAppText = null;
            }

            base.ReleaseAndroidReferences();
        }
    }
}
