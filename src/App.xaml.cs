/*
 * Registers the LightningChart deployment key in the static constructor, so it runs before any App
 * instance exists.
 */
namespace ComponentAnalysisEditor
{
    /// <summary>
    /// App xaml の相互作用ロジック
    /// </summary>
    public partial class App
    {
        static App()
        {
            Arction.Wpf.Charting.LightningChart.SetDeploymentKey("YOUR-LIGHTNINGCHART-DEPLOYMENT-KEY");
        }
    }
}
