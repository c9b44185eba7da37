/*
 * Sends SMS messages and reports the outcome through a caller-supplied completion source.
 */
using System.Threading.Tasks;

namespace ELTADEX.Abstract
{
    public interface ISmsService
    {
        bool CanSendSms { get; }
        void SendSms(TaskCompletionSource<bool> tcs, string[] recipients = null, string message = null);
    }
}
