// Stand-in for an NFC reader held to the device: `nfc HEX` hands the reader's command (an APDU) to the app's card
// emulation service, the [Service] with the HOST_APDU_SERVICE intent filter, as Android binds it, and prints its answer.
// An answer the service sends later (SendResponseApdu) is printed when it comes.
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Nfc.CardEmulators;
using Android.Content.Res;

namespace Device
{
    internal static class Nfc
    {
        private const string HostApduAction = "android.nfc.cardemulation.action.HOST_APDU_SERVICE";

        private static HostApduService service;

        public static void Command(string hex)
        {
            byte[] apdu;
            try
            {
                apdu = Convert.FromHexString(hex.Replace(" ", string.Empty));
            }
            catch (FormatException)
            {
                Console.WriteLine("error: usage: nfc HEX (the reader's command, e.g. 00A4040005A000000750)");
                return;
            }

            if (service == null)
            {
                Type[] types;
                try { types = ResourceTable.AppAssembly.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                var type = types.FirstOrDefault(t => typeof(HostApduService).IsAssignableFrom(t) && !t.IsAbstract
                    && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(HostApduAction)));
                if (type == null)
                {
                    Console.WriteLine("error: the app has no card emulation service");
                    return;
                }

                service = (HostApduService)Activator.CreateInstance(type);
                service.OnCreate();
            }

            var answer = service.ProcessCommandApdu(apdu, null);
            Console.WriteLine(answer == null ? "nfc: no answer yet" : "nfc answer: " + Convert.ToHexString(answer));
        }
    }
}
