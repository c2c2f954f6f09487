/*
 * Checks that adding a second ComponentGetter destroys its whole GameObject, while the first stays
 * as Instance.
 */
using UnityEngine;
using Xunit;

public class EngineTests : EngineTest
{
    [Fact]
    public void SecondSingletonIsDestroyedAndFirstStaysInstance()
    {
        ComponentGetter first = new GameObject("first").AddComponent<ComponentGetter>();
        GameObject second = new GameObject("second");
        second.AddComponent<ComponentGetter>();

        Assert.True(second == null);
        Assert.False((bool)second);
        Assert.Same(first, ComponentGetter.Instance);
    }
}
