using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class AppConfigLoaderTests
{
    private static string ConfigPath => Path.Combine(Application.streamingAssetsPath, "config.json");

    /// <summary>
    /// Runs the check with the config file replaced (null: removed), then puts the shipped one back.
    /// </summary>
    private static async Task WithConfig(string content, System.Func<Task> check)
    {
        // The shipped file is read before anything changes so the finally block can put it back
        // even when the check fails.
        string shipped = File.ReadAllText(ConfigPath);
        try
        {
            if (content == null)
                File.Delete(ConfigPath);
            else
                File.WriteAllText(ConfigPath, content);
            await check();
        }
        finally
        {
            File.WriteAllText(ConfigPath, shipped);
        }
    }

    [Fact]
    public async Task AMissingFileFailsAndKeepsTheEarlierConfig()
    {
        // A valid file is loaded first, so the failed load that follows has an earlier config to
        // keep.
        await WithConfig("{\"appIdFusion\":\"earlier\"}", async () => Assert.True(await AppConfigLoader.Load()));
        await WithConfig(null, async () =>
        {
            Assert.False(await AppConfigLoader.Load());
            Assert.Equal("earlier", AppConfigLoader.Loaded.appIdFusion);
        });
    }

    [Fact]
    public async Task TextThatIsNotJsonFailsAndClearsTheConfig()
    {
        await WithConfig("appIdFusion = nope", async () =>
        {
            Assert.False(await AppConfigLoader.Load());
            Assert.False(AppConfigLoader.IsLoaded);
        });
    }
}
