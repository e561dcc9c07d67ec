/*
 * Exercises the semi-singleton framework through minimal subclasses: a behaviour whose awake step
 * passes a static mode to its domain, a domain, a gateway reached through Seco, a child element
 * and a plain singleton. Every test starts a fresh world, and all but the singleton test add a
 * SemiSingletonContainer. Each test then creates behaviours and advances frames with World.Frames
 * or World.Until, so that destruction and warm-up take effect before it asserts. Together they fix
 * how each mode decides whether a later behaviour reuses, replaces or is refused a domain, along
 * with use-case registration, the element's domain hand-off and coroutine control.
 */
using System;
using System.Collections;
using UnityEngine;
using Wellano;
using Xunit;

public class SemiSingletonTests
{
    public interface ITestGateway : ISemiSingletonGateway
    {
    }

    public class TestUseCase : CastUseCase
    {
    }

    public class TestDomain : SemiSingletonDomain<TestBehaviour>
    {
        public override void ClearOnAwake()
        {
        }

        public override void ClearOnWarmUp()
        {
        }
    }

    public class TestGateway : SemiSingletonGateway<TestDomain>, ITestGateway
    {
    }

    public class TestBehaviour : SemiSingletonBehaviour<TestBehaviour, TestDomain, TestGateway>
    {
        /// <summary>
        /// Shared by every TestBehaviour. Create writes it before adding the component, so the
        /// awake step, which hands the value to the domain, sees the mode meant for that instance.
        /// </summary>
        public static SemiSingletonMode Mode;

        protected override void AwakeSemiSingleton() => domain.SetSemiSingletonMode(Mode);

        protected override IEnumerator WarmUpSemiSingleton()
        {
            // Yields once, so warm-up takes at least one frame. The element test relies on this,
            // since it expects the parent to be not ready after a single frame.
            yield return null;
        }

        protected override void StartSemiSingleton()
        {
        }

        protected override void OnDestroySemiSingleton()
        {
        }
    }

    public class TestElement : CastBehaviourElement<TestDomain>
    {
        protected override void AwakeCastElement()
        {
        }

        protected override IEnumerator WarmUpCastElement()
        {
            yield break;
        }

        protected override void StartCastElement()
        {
        }

        protected override void OnDestroyCastElement()
        {
        }
    }

    public class TestSingleton : SingletonBehaviour<TestSingleton>
    {
        protected override void AwakeInternal()
        {
        }

        protected override IEnumerator WarmUp()
        {
            yield break;
        }

        protected override void StartInternal()
        {
        }

        protected override void OnDestroyInternal()
        {
        }
    }

    /// <summary>
    /// The mode is set before AddComponent because the component's awake step reads it.
    /// </summary>
    static TestBehaviour Create(SemiSingletonMode mode)
    {
        TestBehaviour.Mode = mode;
        return new GameObject("Test").AddComponent<TestBehaviour>();
    }

    /// <summary>
    /// Starts a fresh world and adds the container that the gateway lookups in these tests go
    /// through.
    /// </summary>
    static void Start()
    {
        World.Start();
        new GameObject("Container").AddComponent<SemiSingletonContainer>();
    }

    [Fact]
    public void ModesDecideWhatASecondBehaviourGets()
    {
        Start();
        var first = Create(SemiSingletonMode.GhostAndReuse);
        // The GhostAndReuse behaviour keeps its domain after its object is destroyed. One frame
        // later, a GhostAndRecreate behaviour is handed that same domain instance.
        UnityEngine.Object.Destroy(first.gameObject);
        World.Frames(1);
        Assert.Same(first.GetDomain(), Create(SemiSingletonMode.GhostAndRecreate).GetDomain());

        // A DestroyWithBehaviour behaviour replaces the registered gateway with a new one, and
        // that gateway's domain is the new behaviour's own.
        var gateway = Seco.Get<ITestGateway>();
        var second = Create(SemiSingletonMode.DestroyWithBehaviour);
        Assert.NotSame(gateway, Seco.Get<ITestGateway>());
        Assert.Same(second.GetDomain(), Seco.Get<ITestGateway>().GetDomain());

        // While one is registered, a further behaviour gets no domain, and the gateway keeps
        // pointing at the second behaviour's domain.
        var refused = Create(SemiSingletonMode.DestroyWithBehaviour);
        Assert.Null(refused.GetDomain());
        Assert.Same(second.GetDomain(), Seco.Get<ITestGateway>().GetDomain());

        // Once both objects are destroyed and a frame has run, the gateway is unregistered.
        // Seco.Get then throws, naming the interface in its message.
        UnityEngine.Object.Destroy(refused.gameObject);
        UnityEngine.Object.Destroy(second.gameObject);
        World.Frames(1);
        Assert.False(SemiSingletonContainer.ContainGateway<ITestGateway>());
        var error = Assert.Throws<InvalidOperationException>(() => Seco.Get<ITestGateway>());
        Assert.Contains(nameof(ITestGateway), error.Message);
    }

    [Fact]
    public void ASingletonsDuplicateIsRefusedAndLeavesTheFirstRegistered()
    {
        World.Start();
        var first = new GameObject("First").AddComponent<TestSingleton>();
        var duplicate = new GameObject("Duplicate").AddComponent<TestSingleton>();
        Assert.Same(first, TestSingleton.I);
        UnityEngine.Object.Destroy(duplicate.gameObject);
        World.Frames(1);
        Assert.Same(first, TestSingleton.I);
        UnityEngine.Object.Destroy(first.gameObject);
        World.Frames(1);
        Assert.Null(TestSingleton.I);
    }

    [Fact]
    public void DomainsHoldOneUseCaseOfEachType()
    {
        Start();
        var domain = (TestDomain)Create(SemiSingletonMode.DestroyWithBehaviour).GetDomain();
        // Asking for a use case that was never added throws rather than returning null. Adding a
        // second use case of an already held type also throws.
        Assert.Throws<InvalidOperationException>(() => domain.GetUseCase<TestUseCase>());
        var useCase = new TestUseCase();
        domain.AddUseCase(useCase);
        Assert.Same(useCase, domain.GetUseCase<TestUseCase>());
        Assert.Throws<InvalidOperationException>(() => domain.AddUseCase(new TestUseCase()));
    }

    [Fact]
    public void ElementGetsItsParentsDomainOnceTheParentIsReady()
    {
        Start();
        var parent = Create(SemiSingletonMode.DestroyWithBehaviour);
        var child = new GameObject("Element");
        child.transform.SetParent(parent.transform);
        var element = child.AddComponent<TestElement>();
        // After one frame the parent's warm-up is not finished, so the element has no domain yet.
        // World.Until keeps running frames until the element reports ready and shares the parent's
        // domain.
        World.Frames(1);
        Assert.False(parent.IsReady());
        Assert.Null(element.GetDomain());
        World.Until(element.IsReady);
        Assert.Same(parent.GetDomain(), element.GetDomain());
    }

    [Fact]
    public void CoroutineExPausesResumesStopsAndRestarts()
    {
        Start();
        var count = 0;
        // The iterator writes the captured count: it sets it to 0 when it begins and adds one on
        // each resume. Three frames therefore give 3.
        IEnumerator Count()
        {
            for (count = 0; ; count++)
            {
                yield return null;
            }
        }
        var coroutine = Seco.StartCoroutine(Count);
        // Calling Start on a coroutine that is already running throws.
        Assert.Throws<InvalidOperationException>(() => coroutine.Start());
        World.Frames(3);
        Assert.Equal(3, count);
        // While paused, three frames leave the count at 3. After Unpause, two frames bring it to
        // 5.
        coroutine.Pause();
        World.Frames(3);
        Assert.Equal(CoroutineState.Pause, coroutine.GetState());
        Assert.Equal(3, count);
        coroutine.Unpause();
        World.Frames(2);
        Assert.Equal(5, count);
        // Restart runs the routine again from its first step at once, so count is back to 0 before
        // any frame. After Stop, further frames leave it at 2.
        coroutine.Restart();
        Assert.Equal(0, count);
        World.Frames(2);
        Assert.Equal(2, count);
        coroutine.Stop();
        World.Frames(2);
        Assert.Equal(2, count);
    }
}
