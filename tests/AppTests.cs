/*
 * Boots without launching, hooks the app_start event, then runs the initialize methods and half a
 * second of frames, checking that the start window shows, every system is prepared and the lang
 * table has loaded.
 */
using UnityEngine;
using Xunit;

public class AppTests
{
    [Fact]
    public void StartShowsTheStartWindowWithEverySystemPrepared()
    {
        bool started = false;
        Boot.Start(false);
        // Hooked before the initialize methods run, which Start(false) leaves to this test, so the
        // app_start event cannot be missed.
        Common.OnEvent("app_start", p => started = true);
        Engine.RunInitializeMethods(typeof(App).Assembly);
        Engine.Run(0.5f);
        Assert.True(started && App.Started);
        Assert.True(App.Plugin.Prepared && App.Config.Prepared && App.UI.Prepared && App.Asset.Prepared
            && App.Sound.Prepared && App.SDK.Prepared && App.Data.Prepared);
        Assert.NotNull(App.Config.GetJson("lang", "3005"));
        Assert.True(Boot.Showing("start"));
    }
}
