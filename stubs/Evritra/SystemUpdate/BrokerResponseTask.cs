// Stand-in for the vendor's broker message: one progress report of a system update task.
namespace Evritra.Modern.ImController.ImClient.Models
{
    public class BrokerResponseTask
    {
        public BrokerContractResponse ContractResponse { get; set; }
    }

    public class BrokerContractResponse
    {
        public BrokerResponseData Response { get; set; }
    }

    public class BrokerResponseData
    {
        /// <summary>
        /// JSON of a DownloadAndInstallAppComponentResponse.
        /// </summary>
        public string Data { get; set; }
    }
}
