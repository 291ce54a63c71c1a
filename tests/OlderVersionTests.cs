using Evritra.WelcomeApp.Shared.Utilities;
using PriroNia.Model;
using Xunit;

namespace PriroNia.Tests
{
    /// <summary>
    /// The WPF front end's routing, which runs without WPF where it does not touch MainWindow
    /// (MainPage holds a MainWindow field, so Mono cannot load it).
    /// </summary>
    public class OlderVersionTests
    {
        [Fact]
        public void FunctionDispatcherRoutesByOperation()
        {
            var dispatcher = FunctionDispatcher.GetInstance();
            AppMetricsManager.SaveMetricsOptinStatus(true);
            AppMetricsManager.InitMetricsOptinStatus();
            Assert.Equal("True", dispatcher.CallCSharpFromJs("{\"operation\":\"Get\",\"name\":\"GetControlOptions\"," +
                "\"parameters\":{\"paramUI\":{\"page\":\"WelcomePage\",\"id\":\"MetricOpt\",\"value\":\"\"}}}"));

            Assert.Equal(string.Empty, dispatcher.CallCSharpFromJs("{\"operation\":\"Send\",\"parameters\":{\"paramLogic\":" +
                "{\"type\":\"LaunchMethodAppItemValue\",\"page\":\"WelcomePage\",\"name\":\"dispatched-item\",\"value\":\"on\"}}}"));
            Assert.Contains(Machine.MetricsLines(), line => line.Contains("dispatched-item"));

            Assert.Equal(string.Empty, dispatcher.CallCSharpFromJs("{\"operation\":\"Download\",\"name\":\"GetCurrentPage\"}"));
        }
    }
}
