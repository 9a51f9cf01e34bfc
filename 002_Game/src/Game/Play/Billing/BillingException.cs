/*
 * Billing web API exception and number set that add no members of their own; messages come
 * straight from the base class.
 */
using Game.Core.WebApi;

namespace Game.Play.Billing
{
    public sealed class BillingException : WebApiException
    {
        public BillingException(int no, params object[] args) : base(no, args) { }

        protected override string ToMessage(int no, params object[] args)
        {
            return base.ToMessage(no, args);
        }
    }

    public class BillingExceptionNo : WebApiExceptionNo
    {
    }
}
