/*
 * Checks the services that boot starts through the gateways Seco returns: Noah for resource
 * loading, Admob for ads, and GlobalData for ad slots and counters. BootReady starts a world and
 * boots the host with its GameFacilitator object deactivated. It then waits until the global data
 * gateway is registered and ready, and returns the AdmobDomain so tests can inspect the ad views
 * directly. Flag wraps a yield instruction in a coroutine that sets a shared flag when the wait
 * ends; World.Run and World.Until turn those waits into frame loops. The texture test serves two
 * paths from a local HTTP listener on a background thread.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GoogleMobileAds.Api;
using UnityEngine;
using Wellano;
using Wellano.Ads;
using Xunit;

public class WellanoServiceTests
{
    static AdmobDomain BootReady()
    {
        World.Start();
        // The services alone: the game, which would show the banner, is kept from starting.
        Host.Boot().transform.Find("GameFacilitator").gameObject.SetActive(false);
        // ContainGateway is checked first because Seco.Get throws while a gateway is not
        // registered.
        World.Until(() => SemiSingletonContainer.ContainGateway<IGlobalData>() && Seco.Get<IGlobalData>().IsReady());
        return (AdmobDomain)Seco.Get<IAdmob>().GetDomain();
    }

    /// <summary>
    /// The one-element array lets the caller read a flag set inside the iterator, since C#
    /// iterators cannot take ref parameters.
    /// </summary>
    static IEnumerator Flag(CustomYieldInstruction wait, bool[] done)
    {
        yield return wait;
        done[0] = true;
    }

    [Fact]
    public void ServicesStartFromBootAndAnswerThroughSeco()
    {
        World.Start();
        Host.Boot();
        var ready = new bool[1];
        World.Run(Flag(Seco.WaitReady<IGlobalData>(), ready));
        World.Until(() => ready[0]);
        // Once global data is ready, Noah and Admob report ready too, and INoah resolves to
        // NoahGateway.
        Assert.True(Seco.Get<INoah>().IsReady());
        Assert.True(Seco.Get<IAdmob>().IsReady());
        Assert.True(Seco.Get<IGlobalData>().IsReady());
        Assert.IsType<NoahGateway>(Seco.Get<INoah>());
    }

    [Fact]
    public void NoahLoadsCachesReloadsAndRemoves()
    {
        BootReady();
        var noah = Seco.Get<INoah>();
        // Loading is asynchronous, so the handle is not ready at once. A second load of the same
        // path returns the same cached handle.
        var handle = noah.LoadFromResources<AudioClip>("sounds/Se/miss");
        Assert.False(handle.IsReady());
        World.Until(handle.IsReady);
        Assert.Equal("miss", handle.GetResource().name);
        Assert.Same(handle, noah.LoadFromResources<AudioClip>("sounds/Se/miss"));

        // Reload keeps the handle but makes it not ready until the resource loads again.
        Assert.Same(handle, noah.Reload<AudioClip>("sounds/Se/miss"));
        Assert.False(handle.IsReady());
        World.Until(handle.IsReady);

        // Remove unloads the handle and drops it from the cache, so a later load makes a new
        // handle. RemoveAll drops every cached handle in the same way.
        noah.Remove(handle);
        Assert.Equal(ResourceLoadState.Unloaded, handle.CurrentResourceHandleState);
        var again = noah.LoadFromResources<AudioClip>("sounds/Se/miss");
        Assert.NotSame(handle, again);
        noah.RemoveAll();
        Assert.NotSame(again, noah.LoadFromResources<AudioClip>("sounds/Se/miss"));

        // ResourcesAllLoader loads every clip under the folder, returned in the order asserted
        // here. Unload moves the handle to Unloaded.
        var all = noah.Load("sounds/Se", new ResourcesAllLoader<AudioClip[], AudioClip>());
        World.Until(all.IsReady);
        Assert.Equal(new[] { "cancel", "fire", "jump", "kettei", "miss" }, all.GetResource().Select(c => c.name));
        all.Unload();
        Assert.Equal(ResourceLoadState.Unloaded, all.CurrentResourceHandleState);
    }

    [Fact]
    public void TextureLoaderDownloadsAndReportsA404WithNull()
    {
        BootReady();
        // Binding port 0 on loopback lets the OS pick a free port. The probe is stopped so that
        // HttpListener can take that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var server = new HttpListener();
        server.Prefixes.Add($"http://127.0.0.1:{port}/");
        server.Start();
        var image = new byte[] { 137, 80, 78, 71 };
        // The thread answers exactly two requests: 200 with the bytes for /a.png, and 404 for any
        // other path. As a background thread it does not keep the process alive.
        new Thread(() =>
        {
            for (var served = 0; served < 2; served++)
            {
                var context = server.GetContext();
                context.Response.StatusCode = context.Request.Url.AbsolutePath == "/a.png" ? 200 : 404;
                if (context.Response.StatusCode == 200)
                {
                    context.Response.OutputStream.Write(image, 0, image.Length);
                }
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
        // Console output is captured so the test can check that the 404 is logged. The finally
        // block restores the console and stops the server even if an assertion fails.
        var log = new System.IO.StringWriter();
        var console = System.Console.Out;
        System.Console.SetOut(log);
        try
        {
            var found = Seco.Get<INoah>().Load($"http://127.0.0.1:{port}/a.png", new TextureLoader());
            var missing = Seco.Get<INoah>().Load($"http://127.0.0.1:{port}/none.png", new TextureLoader());
            // Sleeping 5 ms per frame gives the HTTP requests real time to finish, since game time
            // alone does not advance them.
            World.Until(() => found.IsReady() && missing.IsReady(), sleepMilliseconds: 5);
            Assert.Equal(image, found.GetResource().bytes);
            // A 404 leaves the resource null instead of throwing.
            Assert.Null(missing.GetResource());
            Assert.Contains("Error: HTTP/1.1 404 Not Found", log.ToString());
        }
        finally
        {
            System.Console.SetOut(console);
            server.Stop();
        }
    }

    [Fact]
    public void BannerShowsOnceLoadedUnlessHiddenDuringTheWait()
    {
        var domain = BootReady();
        var admob = Seco.Get<IAdmob>();
        // Hiding right after the show request cancels it, so the banner is still hidden three
        // frames later. A show that is not followed by a hide displays the banner and leaves its
        // state Ready.
        admob.ShowBannerAsync(AdType.Banner);
        admob.HideBanner(AdType.Banner);
        World.Frames(3);
        Assert.False(domain.admobBanner.bannerView.IsShown);

        admob.ShowBannerAsync(AdType.Banner);
        World.Until(() => domain.admobBanner.bannerView.IsShown);
        Assert.Equal(AdState.Ready, domain.admobBanner.adStateCurrent);

        admob.SetPosition(10, 20);
        Assert.Equal((10, 20), domain.admobBanner.bannerView.PixelPosition);
    }

    [Fact]
    public void RectanglesOfTheCurrentSlotShowAndHide()
    {
        var domain = BootReady();
        var admob = Seco.Get<IAdmob>();
        // Rectangles are held per slot, and the current slot index picks the first, trap and
        // second views checked here.
        var slot = Seco.Get<IGlobalData>().GetAdsIndex();
        var views = new[] { domain.admobFirstRectangles[slot], domain.admobTrapRectangles[slot], domain.admobSecondRectangles[slot] };
        Assert.All(views, v => Assert.False(v.bannerView.IsShown));

        admob.ShowFirstRectangle();
        admob.ShowTrapRectangle();
        admob.ShowSecondRectangle();
        World.Until(() => views.All(v => v.bannerView.IsShown));
        // HideTrapRectangle hides only the trap view, while HideBanner with Rectangle hides all
        // three.
        admob.HideTrapRectangle();
        Assert.False(views[1].bannerView.IsShown);
        admob.HideBanner(AdType.Rectangle);
        Assert.All(views, v => Assert.False(v.bannerView.IsShown));
    }

    [Fact]
    public void InterstitialAndRewardedVideoLoadShowAndReportTheirState()
    {
        BootReady();
        var admob = Seco.Get<IAdmob>();
        var done = new bool[1];
        World.Run(Flag(admob.LoadInterstitial(), done));
        World.Until(() => done[0]);
        Assert.Equal(AdState.Ready, admob.GetAdStateCurrent());

        done[0] = false;
        World.Run(Flag(admob.ShowInterstitial(), done));
        // While the interstitial is showing, its state is Opened and the wait has not ended. The
        // wait ends with LookSuccess.
        World.Until(() => admob.GetAdStateCurrent() == AdState.Opened);
        Assert.False(done[0]);
        World.Until(() => done[0]);
        Assert.Equal(AdState.LookSuccess, admob.GetAdStateCurrent(AdType.Interstitial));

        // A load that fails after the show request ends the view instead of waiting forever.
        done[0] = false;
        // The view is destroyed and its failure handler is called by hand, so the pending show
        // wait ends and the state becomes LookFailed.
        World.Run(Flag(admob.ShowInterstitial(), done));
        var interstitial = ((AdmobDomain)admob.GetDomain()).admobInterstitial;
        interstitial.interstitial.Destroy();
        interstitial.OnFailedToLoad(interstitial.interstitial, new AdFailedToLoadEventArgs());
        World.Until(() => done[0]);
        Assert.Equal(AdState.LookFailed, admob.GetAdStateCurrent());

        done[0] = false;
        World.Run(Flag(admob.LoadRewardBasedVideo(), done));
        World.Until(() => done[0]);
        Assert.Equal(AdState.Ready, admob.GetAdStateCurrent(AdType.RewardBasedVideo));
        done[0] = false;
        World.Run(Flag(admob.ShowRewardBasedVideo(), done));
        World.Until(() => done[0]);
        World.Frames(2);
        Assert.Equal(AdState.LookSuccess, admob.GetAdStateCurrent(AdType.RewardBasedVideo));

        // Banner has no entry in the state lookup, so asking for its state throws
        // KeyNotFoundException.
        Assert.Throws<KeyNotFoundException>(() => admob.GetAdStateCurrent(AdType.Banner));
    }

    [Fact]
    public void GlobalDataMovesSlotsAndCountsChecks()
    {
        var domain = BootReady();
        var global = Seco.Get<IGlobalData>();
        Assert.Equal(0, global.GetAdsIndex());
        // Slot 1's rectangles have no view until DecideDirection moves to that slot and starts
        // loading them.
        Assert.Null(domain.admobFirstRectangles[1].bannerView);

        // DecideDirection toggles the slot between 0 and 1. On entering slot 1 it creates that
        // slot's views: the first rectangle goes at the bottom corner on the side IsLeft reports,
        // and the trap rectangle at a different position.
        global.DecideDirection();
        Assert.Equal(1, global.GetAdsIndex());
        Assert.Equal(AdState.Loading, domain.admobFirstRectangles[1].adStateCurrent);
        var first = global.IsLeft() ? AdPosition.BottomLeft : AdPosition.BottomRight;
        Assert.Equal(first, domain.admobFirstRectangles[1].bannerView.Position);
        Assert.NotEqual(first, domain.admobTrapRectangles[1].bannerView.Position);
        global.DecideDirection();
        Assert.Equal(0, global.GetAdsIndex());

        // CheckInterstitial is true on every third call and CheckTrapCount on every fourth. Six
        // calls give true at the third and sixth, and eight calls give true at the fourth and
        // eighth.
        Assert.Equal(new[] { false, false, true, false, false, true }, Enumerable.Range(0, 6).Select(_ => global.CheckInterstitial()));
        Assert.Equal(new[] { false, false, false, true, false, false, false, true }, Enumerable.Range(0, 8).Select(_ => global.CheckTrapCount()));
    }
}
