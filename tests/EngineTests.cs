/*
 * Tests of the game's own engine-level helpers: CWCloseEvent runs its callback when its object is
 * destroyed, which happens at the end of the frame, not at the Destroy call.
 */
using CyraLio;
using UnityEngine;
using Xunit;

public class EngineTests
{
    [Fact]
    public void CloseEventRunsWhenTheObjectIsDestroyedAtFrameEnd()
    {
        EngineLoop.Reset();
        int closed = 0;
        GameObject obj = new GameObject("Popup");
        obj.AddComponent<CWCloseEvent>().CloseEvent = () => closed++;

        Object.Destroy(obj);
        Assert.Equal(0, closed);
        Assert.True(obj);

        EngineLoop.Frame();
        Assert.Equal(1, closed);
        Assert.False(obj);
    }
}
