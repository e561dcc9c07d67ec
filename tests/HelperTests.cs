/*
 * Checks small helpers by calling them directly and asserting on their results: event ordering, a
 * bounded queue, string tags, colour decoding, shuffling, switchers and execution-order
 * attributes. The last test differs: it starts the World host, hands sprites to a canvas component
 * and runs one frame so the canvas can build a single mesh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenmeTra.Components.Graphic;
using UnityEngine;
using Wellano;
using Xunit;

public class HelperTests
{
    class Args : EventArgs
    {
    }

    [Fact]
    public void PriorityEventRunsHigherFirstAndForgetsDisposed()
    {
        var calls = new List<string>();
        var priorityEvent = new PriorityEvent<Args>();
        priorityEvent.Subscribe((s, e) => calls.Add("low"), -5);
        var disposed = priorityEvent.Subscribe((s, e) => calls.Add("gone"), 10);
        priorityEvent.Subscribe((s, e) => calls.Add("high"), 10);
        priorityEvent.Subscribe((s, e) => calls.Add("zero"));
        // Disposing a subscription twice must not throw, and the disposed handler must not run
        // even though it shares the top priority with "high".
        disposed.Dispose();
        disposed.Dispose();
        priorityEvent.Invoke(this, new Args());
        // Priorities 10, default and -5 run in that order, so higher runs first and a subscription
        // with no priority sits between 10 and -5.
        Assert.Equal(new[] { "high", "zero", "low" }, calls);
    }

    [Fact]
    public void FixedSizeQueueDropsTheOldest()
    {
        var queue = new FixedSizeQueue<string>(3);
        foreach (var item in new[] { "a", "b", "c", "d" })
        {
            queue.Enqueue(item);
        }
        Assert.Equal(3, queue.Count);
        Assert.Equal(new[] { "b", "c", "d" }, new[] { queue[0], queue[1], queue[2] });
        // Setting Size to 5 empties the queue, so a resize does not keep the three items.
        queue.Size = 5;
        Assert.Equal(0, queue.Count);
    }

    [Fact]
    public void StringTagsWrapAndNest()
    {
        Assert.Equal("<color=#ff0000>hp</color>", "hp".Color("#ff0000"));
        Assert.Equal("<color=blue>s</color>", "s".ColorNetworkSend());
        Assert.Equal("<color=yellow>r</color>", "r".ColorNetworkReceive());
        // Bold wraps first and Italic wraps its result, so the last call gives the outer tag.
        Assert.Equal("<i><b>a</b></i>", "a".Bold().Italic());
        Assert.Equal("<size=9>a</size>", "a".SizeSmall());
    }

    [Fact]
    public void HexToRgbaReadsEachByte()
    {
        // Bytes read as RRGGBBAA: 0xFF gives 1, 0x80 gives 128/255, 0x00 gives 0 and the low 0xFF
        // is alpha 1; in 0xFF000000 the alpha byte is 0.
        var color = ColorHelper.HexToRGBA(0xFF8000FF);
        Assert.Equal(new Color(1f, 128f / 255f, 0f, 1f), color);
        Assert.Equal(0f, ColorHelper.HexToRGBA(0xFF000000).a);
    }

    [Fact]
    public void ShuffleKeepsTheSameItems()
    {
        var items = Enumerable.Range(0, 50).ToArray();
        ArrayHelper.Shuffle(items);
        // Sorting the result back must give 0..49, so no item is lost or doubled; the order itself
        // is not checked.
        Assert.Equal(Enumerable.Range(0, 50), items.OrderBy(i => i));
    }

    [Fact]
    public void SwitchersRunTheirCaseAndThrowOnUnknownKeys()
    {
        var switcher = new Switcher<int>();
        var ran = false;
        switcher.SetCase(1, () => ran = true);
        switcher.DoCase(1);
        Assert.True(ran);
        Assert.Throws<KeyNotFoundException>(() => switcher.DoCase(2));
        // A second SetCase for key 1 throws rather than replacing the first action.
        Assert.Throws<ArgumentException>(() => switcher.SetCase(1, () => { }));

        var valued = new ReturnedValueSwitcher<string, int>();
        valued.SetCase("a", () => 7);
        Assert.Equal(7, valued.DoCase("a"));
        Assert.Throws<KeyNotFoundException>(() => valued.DoCase("b"));
    }

    [Fact]
    public void ExecutionOrderListsItsDependencies()
    {
        // ToString lists full type names in brackets, joined by commas without spaces; with no
        // types it is "[]".
        Assert.Equal("[Wellano.Noah,Wellano.GlobalData]", new ExecutionOrderAfter("Core", typeof(Noah), typeof(GlobalData)).ToString());
        Assert.Equal("[]", new ExecutionOrderBefore("Core").ToString());
        Assert.Equal("[]", new ExecutionOrderFirst("Core", 0).ToString());
        Assert.Equal("[]", new ExecutionOrderLast("Core").ToString());
    }

    [Fact]
    public void SpriteGroupCanvasMergesSpritesIntoOneMesh()
    {
        World.Start();
        var canvas = new GameObject("Canvas").AddComponent<SpriteGroupCanvas>();
        var sprite = Resources.Load<Sprite>("Help/Help01");
        canvas.AcceptSpriteElements(new List<SpriteElement>
        {
            new SpriteElement { Sprite = sprite },
            null,
            new SpriteElement { Sprite = sprite, Position = new Vector2(2, 0), Scale = new Vector2(2, 2) },
        });
        World.Frames(1);
        var mesh = canvas.GetComponent<MeshFilter>().sharedMesh;
        // The null entry is skipped: two sprites give 8 vertices, and the second quad repeats the
        // 0,1,2,2,3,0 pattern shifted by 4.
        Assert.Equal(8, mesh.vertices.Length);
        Assert.Equal(new[] { 0, 1, 2, 2, 3, 0, 4, 5, 6, 6, 7, 4 }, mesh.triangles);
        // Vertex 4 is the second sprite's first corner: position (2, 0) with scale (2, 2) puts it
        // at (1, -1).
        Assert.Equal(new Vector3(1, -1, 0), mesh.vertices[4]);
        Assert.Same(sprite.texture, canvas.MeshRenderer.sharedMaterial.mainTexture);
    }
}
