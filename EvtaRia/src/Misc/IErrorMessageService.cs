using System;
using System.Threading.Tasks;

namespace EvtaRia.Misc
{
    /// <summary>What the error dialog asks of the app: a text to show for an exception, and sending the latest log.</summary>
    public interface IErrorMessageService
    {
        string GetFriendlyText(Exception e);
        Task SendLatestLog(string message);
    }
}
