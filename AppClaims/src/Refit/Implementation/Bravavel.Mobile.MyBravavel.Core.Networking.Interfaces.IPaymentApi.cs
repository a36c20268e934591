/*
 * Turns each IPaymentApi call into a request through the shared builder. Every method in the class
 * packs its parameters, in declaration order, into an object array. It then requests a delegate
 * keyed by the method name and a Type array of the declared parameter types, invokes it with
 * Client, and casts the returned object to the declared task type. Each method exists twice, once
 * as a public body and once as an explicit interface body, and the two copies must stay in step.
 * The builder and Client are the only state. Both are set once in the constructor, and no call
 * depends on another having run first.
 */
#pragma warning disable

namespace Refit.Implementation
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading;
    using System.Threading.Tasks;
    using Refit;
    #nullable disable

    internal static partial class GeneratedAppClaims
    {
        /// <summary>
        /// Client for IPaymentApi, marked with IBffApiClientInterface.
        /// </summary>
        [Bravavel.Mobile.MyBravavel.CoreRefitInternalGenerated.Preserve]
        [ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class BravavelMobileMyBravavelCoreNetworkingInterfacesIPaymentApi : global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPaymentApi, global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IBffApiClientInterface
        {
            /// <summary>
            /// The shared request builder.
            /// </summary>
            private readonly IRequestBuilder requestBuilder;

            /// <summary>
            /// The dependencies are stored unchecked.
            /// </summary>
            public BravavelMobileMyBravavelCoreNetworkingInterfacesIPaymentApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                // Readonly and assigned only here, so all methods share one builder for the
                // object's lifetime. It is not null-checked, so a null builder throws
                // NullReferenceException at the first method call, not at construction.
                this.requestBuilder = requestBuilder;
                // Client is get-only, so the same HttpClient instance is handed to every delegate
                // this class invokes. Nothing in the class replaces it, disposes it or changes its
                // settings.
                Client = client;
            }

            /// <summary>
            /// Payment requests go through this HttpClient.
            /// </summary>
            public HttpClient Client { get; }
            /// <inheritdoc />
            public Task<global::App.Claims.BankAccount2> GetBankDetailsAsync(string bsbNumber, CancellationToken token)
            {
                // bsbNumber is a string, so formatting and leading zeros are passed through
                // unchanged.
                var arguments = new object[] { bsbNumber, token };
                // This has the same signature as GetPaymentBankDetailsAsync, and only the name
                // string separates them.
                return (Task<global::App.Claims.BankAccount2>)requestBuilder.BuildRestResultFuncForMethod("GetBankDetailsAsync", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.BankAccount2> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPaymentApi.GetBankDetailsAsync(string bsbNumber, CancellationToken token)
            {
                // The explicit implementation mirrors the public one.
                var arguments = new object[] { bsbNumber, token };
                // Callers typed as IPaymentApi land in this body, and callers typed as the class
                // land in the public one. Because the two are separate copies, changing the name
                // or Type array in only one makes the two kinds of caller resolve different
                // declarations. GetPaymentBankDetailsAsync shares the (string, CancellationToken)
                // shape and the BankAccount2 result, so a wrong name string here would still
                // compile and cast.
                return (Task<global::App.Claims.BankAccount2>)requestBuilder.BuildRestResultFuncForMethod("GetBankDetailsAsync", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.SystemStatus> CheckPaymentSystemStatusAsync(CancellationToken token)
            {
                // Only the token is sent.
                var arguments = new object[] { token };
                // The result is SystemStatus.
                return (Task<global::App.Claims.SystemStatus>)requestBuilder.BuildRestResultFuncForMethod("CheckPaymentSystemStatusAsync", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.SystemStatus> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPaymentApi.CheckPaymentSystemStatusAsync(CancellationToken token)
            {
                // The explicit implementation mirrors the public one.
                var arguments = new object[] { token };
                // The array has one element, the boxed CancellationToken, and the Type array has
                // one matching entry. The token travels to the delegate like any other argument.
                // This body does not inspect it, so a token that is already cancelled still
                // reaches the builder.
                return (Task<global::App.Claims.SystemStatus>)requestBuilder.BuildRestResultFuncForMethod("CheckPaymentSystemStatusAsync", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.PaymentDetails3> GetCurrentPaymentDetailsAsync(long memberNumber, CancellationToken token)
            {
                // This is keyed by memberNumber alone.
                var arguments = new object[] { memberNumber, token };
                // The result is PaymentDetails3.
                return (Task<global::App.Claims.PaymentDetails3>)requestBuilder.BuildRestResultFuncForMethod("GetCurrentPaymentDetailsAsync", new Type[] { typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.PaymentDetails3> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPaymentApi.GetCurrentPaymentDetailsAsync(long memberNumber, CancellationToken token)
            {
                // The explicit implementation mirrors the public one.
                var arguments = new object[] { memberNumber, token };
                // The array always holds a boxed long. A caller passing an int, say 42, has it
                // widened to 42L at the call site before boxing. The Type entry must stay
                // typeof(long), because typeof(int) would describe a parameter this method does
                // not declare, even though int arguments compile.
                return (Task<global::App.Claims.PaymentDetails3>)requestBuilder.BuildRestResultFuncForMethod("GetCurrentPaymentDetailsAsync", new Type[] { typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.StatusResponse[]> GetPendingSinglePaymentTransactionsAsync(long membershipId, CancellationToken token)
            {
                // The parameter is named membershipId, not memberNumber. It is still a long.
                var arguments = new object[] { membershipId, token };
                // The result is an array of StatusResponse.
                return (Task<global::App.Claims.StatusResponse[]>)requestBuilder.BuildRestResultFuncForMethod("GetPendingSinglePaymentTransactionsAsync", new Type[] { typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.StatusResponse[]> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPaymentApi.GetPendingSinglePaymentTransactionsAsync(long membershipId, CancellationToken token)
            {
                // The explicit implementation mirrors the public one.
                var arguments = new object[] { membershipId, token };
                // The key (long, CancellationToken) is the same as the one for
                // GetCurrentPaymentDetailsAsync, so the name string alone routes this call.
                // Task<T> is a class with no variance. The delegate's result must therefore be
                // exactly Task of StatusResponse[]: a Task of object or of any other element type
                // fails this cast.
                return (Task<global::App.Claims.StatusResponse[]>)requestBuilder.BuildRestResultFuncForMethod("GetPendingSinglePaymentTransactionsAsync", new Type[] { typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.PaymentDetails2> GetCurrentDirectDebitDetailsAsync(long membershipId, long personId, CancellationToken token)
            {
                // membershipId comes before personId. Both are long, so a swap compiles silently.
                var arguments = new object[] { membershipId, personId, token };
                // The result is PaymentDetails2, which differs from the PaymentDetails3 returned
                // by GetCurrentPaymentDetailsAsync.
                return (Task<global::App.Claims.PaymentDetails2>)requestBuilder.BuildRestResultFuncForMethod("GetCurrentDirectDebitDetailsAsync", new Type[] { typeof(long), typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.PaymentDetails2> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPaymentApi.GetCurrentDirectDebitDetailsAsync(long membershipId, long personId, CancellationToken token)
            {
                // The explicit implementation mirrors the public one.
                var arguments = new object[] { membershipId, personId, token };
                // There are three Type entries against three arguments: membershipId at index 0,
                // personId at 1 and the token at 2. The second long is what separates this key
                // from the single-id calls, which use (long, CancellationToken). Dropping personId
                // from both arrays would describe a signature this name does not declare.
                return (Task<global::App.Claims.PaymentDetails2>)requestBuilder.BuildRestResultFuncForMethod("GetCurrentDirectDebitDetailsAsync", new Type[] { typeof(long), typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.ScheduledPaymentAmount[]> GetPaymentFrequencyDetailsAsync(global::App.Claims.PaymentFrequencyOptions request, CancellationToken token)
            {
                // A PaymentFrequencyOptions body is sent.
                var arguments = new object[] { request, token };
                // The result is an array of ScheduledPaymentAmount.
                return (Task<global::App.Claims.ScheduledPaymentAmount[]>)requestBuilder.BuildRestResultFuncForMethod("GetPaymentFrequencyDetailsAsync", new Type[] { typeof(global::App.Claims.PaymentFrequencyOptions), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.ScheduledPaymentAmount[]> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPaymentApi.GetPaymentFrequencyDetailsAsync(global::App.Claims.PaymentFrequencyOptions request, CancellationToken token)
            {
                // The explicit implementation mirrors the public one.
                var arguments = new object[] { request, token };
                // typeof(PaymentFrequencyOptions) is fixed at compile time from the declared
                // parameter, not read from the object passed in, so an instance of a derived type
                // still uses this same key. The object goes into the array by reference. The array
                // itself is new on each call, so concurrent calls do not share argument storage.
                return (Task<global::App.Claims.ScheduledPaymentAmount[]>)requestBuilder.BuildRestResultFuncForMethod("GetPaymentFrequencyDetailsAsync", new Type[] { typeof(global::App.Claims.PaymentFrequencyOptions), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.BankAccount2> GetPaymentBankDetailsAsync(string bsbNumber, CancellationToken token)
            {
                // This has the same argument shape as GetBankDetailsAsync.
                var arguments = new object[] { bsbNumber, token };
                // The name string "GetPaymentBankDetailsAsync" selects this call.
                return (Task<global::App.Claims.BankAccount2>)requestBuilder.BuildRestResultFuncForMethod("GetPaymentBankDetailsAsync", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.BankAccount2> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPaymentApi.GetPaymentBankDetailsAsync(string bsbNumber, CancellationToken token)
            {
                // The explicit implementation mirrors the public one.
                var arguments = new object[] { bsbNumber, token };
                // This has the same parameter shape and the same BankAccount2 result as
                // GetBankDetailsAsync. Swapping the two name strings between these bodies would
                // compile, match and cast without error, yet send each call to the other
                // declaration.
                return (Task<global::App.Claims.BankAccount2>)requestBuilder.BuildRestResultFuncForMethod("GetPaymentBankDetailsAsync", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.PaymentResponse> ProcessDirectDebitDetailsAsync(global::App.Claims.DirectDebitSchedule request, CancellationToken token)
            {
                // A DirectDebitSchedule body is sent.
                var arguments = new object[] { request, token };
                // The result is PaymentResponse.
                return (Task<global::App.Claims.PaymentResponse>)requestBuilder.BuildRestResultFuncForMethod("ProcessDirectDebitDetailsAsync", new Type[] { typeof(global::App.Claims.DirectDebitSchedule), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.PaymentResponse> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPaymentApi.ProcessDirectDebitDetailsAsync(global::App.Claims.DirectDebitSchedule request, CancellationToken token)
            {
                // The explicit implementation mirrors the public one.
                var arguments = new object[] { request, token };
                // The cast runs synchronously inside this method, so a wrong result type surfaces
                // as an InvalidCastException thrown by the call itself, not as a faulted task.
                // PostPaymentTransactionDirectDebitAsync also returns PaymentResponse but takes a
                // different request type, so the two keys never collide.
                return (Task<global::App.Claims.PaymentResponse>)requestBuilder.BuildRestResultFuncForMethod("ProcessDirectDebitDetailsAsync", new Type[] { typeof(global::App.Claims.DirectDebitSchedule), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.PaymentStatusResponse> ProcessOneOffPaymentAsync(global::App.Claims.DirectDebitPayment request, CancellationToken token)
            {
                // A DirectDebitPayment body is sent. It is a different type from
                // DirectDebitSchedule.
                var arguments = new object[] { request, token };
                // The result is PaymentStatusResponse.
                return (Task<global::App.Claims.PaymentStatusResponse>)requestBuilder.BuildRestResultFuncForMethod("ProcessOneOffPaymentAsync", new Type[] { typeof(global::App.Claims.DirectDebitPayment), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.PaymentStatusResponse> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPaymentApi.ProcessOneOffPaymentAsync(global::App.Claims.DirectDebitPayment request, CancellationToken token)
            {
                // The explicit implementation mirrors the public one.
                var arguments = new object[] { request, token };
                // PaymentStatusResponse is also the result of PostPaymentTransactionAsync, which
                // takes a PaymentTransactionOneOffRequest instead of DirectDebitPayment. The two
                // keys differ in both the name and the first Type entry, so neither call can
                // resolve to the other.
                return (Task<global::App.Claims.PaymentStatusResponse>)requestBuilder.BuildRestResultFuncForMethod("ProcessOneOffPaymentAsync", new Type[] { typeof(global::App.Claims.DirectDebitPayment), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.AccountBalance> GetArrearsDetailsAsync(global::App.Claims.ArrearsStatus request, CancellationToken token)
            {
                // An ArrearsStatus body is sent.
                var arguments = new object[] { request, token };
                // The result is AccountBalance.
                return (Task<global::App.Claims.AccountBalance>)requestBuilder.BuildRestResultFuncForMethod("GetArrearsDetailsAsync", new Type[] { typeof(global::App.Claims.ArrearsStatus), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.AccountBalance> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPaymentApi.GetArrearsDetailsAsync(global::App.Claims.ArrearsStatus request, CancellationToken token)
            {
                // The explicit implementation mirrors the public one.
                var arguments = new object[] { request, token };
                // A delegate is requested on every call, and this class keeps no cache, so any
                // reuse across calls is up to the builder. The ArrearsStatus request sits at index
                // 0 and the token at index 1, the same order as the Type array.
                return (Task<global::App.Claims.AccountBalance>)requestBuilder.BuildRestResultFuncForMethod("GetArrearsDetailsAsync", new Type[] { typeof(global::App.Claims.ArrearsStatus), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.CatchUpBalance> CatchupPaymentCalculatorAsync(long memberNumber, global::App.Claims.PaymentDateChange request, CancellationToken token)
            {
                // memberNumber comes before the PaymentDateChange body.
                var arguments = new object[] { memberNumber, request, token };
                // The name uses "Catchup" with a lowercase u and must match the interface exactly.
                return (Task<global::App.Claims.CatchUpBalance>)requestBuilder.BuildRestResultFuncForMethod("CatchupPaymentCalculatorAsync", new Type[] { typeof(long), typeof(global::App.Claims.PaymentDateChange), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.CatchUpBalance> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPaymentApi.CatchupPaymentCalculatorAsync(long memberNumber, global::App.Claims.PaymentDateChange request, CancellationToken token)
            {
                // The explicit implementation mirrors the public one.
                var arguments = new object[] { memberNumber, request, token };
                // This calculator takes memberNumber separately plus a PaymentDateChange, three
                // arguments in all, while PostCatchUpPaymentCalculatorAsync takes a single
                // PaymentTransactionRequest. Both are cast to CatchUpBalance. Confusing the two
                // names pairs a Type array with a method that does not declare it.
                return (Task<global::App.Claims.CatchUpBalance>)requestBuilder.BuildRestResultFuncForMethod("CatchupPaymentCalculatorAsync", new Type[] { typeof(long), typeof(global::App.Claims.PaymentDateChange), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.CreditCard> AddNewCreditCardAsync(global::App.Claims.PaymentIdentity request, CancellationToken token)
            {
                // A PaymentIdentity body is sent.
                var arguments = new object[] { request, token };
                // The result is CreditCard.
                return (Task<global::App.Claims.CreditCard>)requestBuilder.BuildRestResultFuncForMethod("AddNewCreditCardAsync", new Type[] { typeof(global::App.Claims.PaymentIdentity), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.CreditCard> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPaymentApi.AddNewCreditCardAsync(global::App.Claims.PaymentIdentity request, CancellationToken token)
            {
                // The explicit implementation mirrors the public one.
                var arguments = new object[] { request, token };
                // AddNewCreditCardAsync and CreateUserPaymentMethodCreditCardAsync both yield
                // CreditCard. This one sends everything inside one PaymentIdentity object, keyed
                // (PaymentIdentity, CancellationToken). The other passes its values as separate
                // arguments, so the two are not interchangeable at the call site.
                return (Task<global::App.Claims.CreditCard>)requestBuilder.BuildRestResultFuncForMethod("AddNewCreditCardAsync", new Type[] { typeof(global::App.Claims.PaymentIdentity), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.CatchUpBalance> PostCatchUpPaymentCalculatorAsync(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.UpdatePaymentMethodFrequency.PaymentTransactionRequest request, CancellationToken token)
            {
                // A PaymentTransactionRequest body is sent.
                var arguments = new object[] { request, token };
                // The result is CatchUpBalance.
                return (Task<global::App.Claims.CatchUpBalance>)requestBuilder.BuildRestResultFuncForMethod("PostCatchUpPaymentCalculatorAsync", new Type[] { typeof(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.UpdatePaymentMethodFrequency.PaymentTransactionRequest), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.CatchUpBalance> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPaymentApi.PostCatchUpPaymentCalculatorAsync(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.UpdatePaymentMethodFrequency.PaymentTransactionRequest request, CancellationToken token)
            {
                // The explicit implementation mirrors the public one.
                var arguments = new object[] { request, token };
                // The request type is written with its full global path into
                // Models.Payment.UpdatePaymentMethodFrequency. If that type is moved or renamed,
                // this typeof stops compiling, so the Type array cannot drift silently away from
                // the parameter.
                return (Task<global::App.Claims.CatchUpBalance>)requestBuilder.BuildRestResultFuncForMethod("PostCatchUpPaymentCalculatorAsync", new Type[] { typeof(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.UpdatePaymentMethodFrequency.PaymentTransactionRequest), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.PaymentResponse> PostPaymentTransactionDirectDebitAsync(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.UpdatePaymentMethod.PaymentTransactionDirectDebitRequest request, CancellationToken token)
            {
                // A PaymentTransactionDirectDebitRequest body is sent.
                var arguments = new object[] { request, token };
                // The result is PaymentResponse.
                return (Task<global::App.Claims.PaymentResponse>)requestBuilder.BuildRestResultFuncForMethod("PostPaymentTransactionDirectDebitAsync", new Type[] { typeof(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.UpdatePaymentMethod.PaymentTransactionDirectDebitRequest), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.PaymentResponse> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPaymentApi.PostPaymentTransactionDirectDebitAsync(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.UpdatePaymentMethod.PaymentTransactionDirectDebitRequest request, CancellationToken token)
            {
                // The explicit implementation mirrors the public one.
                var arguments = new object[] { request, token };
                // The request type lives in Models.Payment.UpdatePaymentMethod. That namespace
                // sits beside the UpdatePaymentMethodFrequency namespace used by
                // PostCatchUpPaymentCalculatorAsync, and the two paths differ only in the last
                // word, so the typeof here must keep the shorter one.
                return (Task<global::App.Claims.PaymentResponse>)requestBuilder.BuildRestResultFuncForMethod("PostPaymentTransactionDirectDebitAsync", new Type[] { typeof(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.UpdatePaymentMethod.PaymentTransactionDirectDebitRequest), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.PaymentStatusResponse> PostPaymentTransactionAsync(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.MakeAPayment.PaymentTransactionOneOffRequest request, CancellationToken token)
            {
                // A PaymentTransactionOneOffRequest body is sent.
                var arguments = new object[] { request, token };
                // The result is PaymentStatusResponse.
                return (Task<global::App.Claims.PaymentStatusResponse>)requestBuilder.BuildRestResultFuncForMethod("PostPaymentTransactionAsync", new Type[] { typeof(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.MakeAPayment.PaymentTransactionOneOffRequest), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.PaymentStatusResponse> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPaymentApi.PostPaymentTransactionAsync(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.MakeAPayment.PaymentTransactionOneOffRequest request, CancellationToken token)
            {
                // The explicit implementation mirrors the public one.
                var arguments = new object[] { request, token };
                // The request comes from Models.Payment.MakeAPayment. The task the delegate
                // produced is returned without awaiting it. Exceptions captured in that task
                // therefore reach the caller only when the caller awaits.
                return (Task<global::App.Claims.PaymentStatusResponse>)requestBuilder.BuildRestResultFuncForMethod("PostPaymentTransactionAsync", new Type[] { typeof(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.MakeAPayment.PaymentTransactionOneOffRequest), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.CreditCard> CreateUserPaymentMethodCreditCardAsync(long cogId, long? creditCardNumber, string expiryMonth, string expiryYear, CancellationToken token)
            {
                // cogId fills the path and the other values go in the query.
                var arguments = new object[] { cogId, creditCardNumber, expiryMonth, expiryYear, token };
                // The result is CreditCard.
                return (Task<global::App.Claims.CreditCard>)requestBuilder.BuildRestResultFuncForMethod("CreateUserPaymentMethodCreditCardAsync", new Type[] { typeof(long), typeof(long?), typeof(string), typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.CreditCard> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPaymentApi.CreateUserPaymentMethodCreditCardAsync(long cogId, long? creditCardNumber, string expiryMonth, string expiryYear, CancellationToken token)
            {
                // The explicit implementation mirrors the public one.
                var arguments = new object[] { cogId, creditCardNumber, expiryMonth, expiryYear, token };
                // creditCardNumber is long?, matched by typeof(long?). Under the language's boxing
                // rules, a null value puts a null reference at index 1, and a value such as 5 puts
                // a boxed long, not a boxed long?. The builder therefore sees either null or a
                // long there. expiryMonth precedes expiryYear, and both are strings, so only
                // position separates them.
                return (Task<global::App.Claims.CreditCard>)requestBuilder.BuildRestResultFuncForMethod("CreateUserPaymentMethodCreditCardAsync", new Type[] { typeof(long), typeof(long?), typeof(string), typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.DatePickerState> PostPaymentInformationWithDigitalOnboardingAsync(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.PaymentWithDigitalOnboardingRequest request, CancellationToken token)
            {
                // A PaymentWithDigitalOnboardingRequest body is sent.
                var arguments = new object[] { request, token };
                // The result is DatePickerState.
                return (Task<global::App.Claims.DatePickerState>)requestBuilder.BuildRestResultFuncForMethod("PostPaymentInformationWithDigitalOnboardingAsync", new Type[] { typeof(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.PaymentWithDigitalOnboardingRequest), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.DatePickerState> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPaymentApi.PostPaymentInformationWithDigitalOnboardingAsync(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.PaymentWithDigitalOnboardingRequest request, CancellationToken token)
            {
                // The explicit implementation mirrors the public one.
                var arguments = new object[] { request, token };
                // This is the last method in the class. Its request type sits directly in
                // Models.Payment rather than in a sub-namespace, and the result is cast to
                // DatePickerState. The warning restore after the closing braces ends the file-wide
                // suppression begun at the top.
                return (Task<global::App.Claims.DatePickerState>)requestBuilder.BuildRestResultFuncForMethod("PostPaymentInformationWithDigitalOnboardingAsync", new Type[] { typeof(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.PaymentWithDigitalOnboardingRequest), typeof(CancellationToken) })(Client, arguments);
            }
        }
    }
}
#pragma warning restore
