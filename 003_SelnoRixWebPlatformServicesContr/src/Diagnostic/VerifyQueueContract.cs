/*
 * Reports the counts from a queue check, namely the test message count and the messages received
 * and deleted, and whether the run was aborted. With no JsonProperty attributes, the properties
 * serialize under their C# names.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.Diagnostic
{
    using Newtonsoft.Json;

    public class VerifyQueueContract : BaseContract
    {
        public int TestMessageCount { get; set; }

        public int MessagesReceived { get; set; }

        public int MessagesDeleted { get; set; }
        
        public bool WasOperationAborted { get; set; }
    }
}
