/*
 * Checks four small helpers through their public calls. A KGFDelegate is filled with instance,
 * component and static handlers, then triggered twice to show newest-first order, removal, and
 * that a destroyed component's handler adds nothing. GetObjectPath is checked on a three-level
 * hierarchy. The static layout-layer pool of CGlobalsBase is drained, overflowed and refilled. The
 * URL that OpenDocumentation prints is captured from Console.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Small components of IO: KGFDelegate, KGFGlobals.GetObjectPath, the layout layers of
// CGlobalsBase and KGFDocumentation.
public class KgfAndGlobalsTests
{
    public class Handler : MonoBehaviour
    {
        public List<string> log;
        public void OnTrigger(object theSender, EventArgs theArgs) { log.Add(name); }
    }

    class Recorder
    {
        public List<string> log;
        public string tag;
        public void OnTrigger(object theSender, EventArgs theArgs) { log.Add(tag); }
    }

    /// <summary>
    /// Throws if invoked; since Trigger returns and a still logs after it, the test expects the
    /// delegate to get past this handler.
    /// </summary>
    static void Static(object theSender, EventArgs theArgs) { throw new InvalidOperationException(); }

    [Fact]
    public void KGFDelegate_TriggersNewestFirstAndDropsDeadTargets()
    {
        EngineHost.Reset();
        List<string> log = new List<string>();
        Handler dead = new GameObject("dead").AddComponent<Handler>();
        dead.log = log;
        Recorder a = new Recorder { log = log, tag = "a" }, c = new Recorder { log = log, tag = "c" };
        KGFDelegate d = new KGFDelegate();
        d += a.OnTrigger;
        d += dead.OnTrigger;
        d += Static;
        d += c.OnTrigger;
        // After destruction the component's handler must not run: "dead" never appears in the log.
        UnityEngine.Object.DestroyImmediate(dead);

        d.Trigger(this);
        d -= c.OnTrigger;
        d.Trigger(this);
        // The first Trigger logs c then a, newest first, with the dead and static handlers adding
        // nothing; after c is removed the second logs only a.
        Assert.Equal(new string[] { "c", "a", "a" }, log.ToArray());
    }

    [Fact]
    public void KGFGlobals_GetObjectPathJoinsNamesFromTheRoot()
    {
        EngineHost.Reset();
        GameObject root = new GameObject("Root"), arm = new GameObject("Arm"), hand = new GameObject("Hand");
        arm.transform.parent = root.transform;
        hand.transform.parent = arm.transform;
        Assert.Equal("Root/Arm/Hand", KGFGlobals.GetObjectPath(hand));
        Assert.Equal("Root", KGFGlobals.GetObjectPath(root));
    }

    [Fact]
    public void GlobalsBase_LayoutLayersAreLentOutOnceAndReturned()
    {
        List<int> layers = new List<int>();
        // Fifteen layers are taken, expected to be 16 through 30 in order.
        for (int i = 0; i < 15; i++) layers.Add(CGlobalsBase.GetAndLockLayoutLayer());
        try
        {
            Assert.Equal(16, layers[0]);
            Assert.Equal(30, layers[14]);
            // All fifteen are out: the fallback layer 31.
            Assert.Equal(31, CGlobalsBase.GetAndLockLayoutLayer());
            // A freed layer is the next one lent out, ahead of the fallback.
            CGlobalsBase.FreeLockedLayoutLayer(20);
            Assert.Equal(20, CGlobalsBase.GetAndLockLayoutLayer());
            Assert.Equal(1 << 20, CGlobalsBase.ConvertLayerToMask(20));
        }
        finally
        {
            // The pool is static, so every layer in the list goes back even if an assertion fails;
            // 20 is freed again after being taken a second time.
            foreach (int layer in layers) CGlobalsBase.FreeLockedLayoutLayer(layer);
        }
    }

    [Fact]
    public void KGFDocumentation_OpensTheBundledHtmlFile()
    {
        EngineHost.Reset();
        KGFDocumentation doc = new GameObject("Doc").AddComponent<KGFDocumentation>();
        StringWriter output = new StringWriter();
        // Console is process-wide, so the writer is swapped only around the call and restored in
        // finally.
        TextWriter old = Console.Out;
        Console.SetOut(output);
        try
        {
            doc.OpenDocumentation();
        }
        finally
        {
            Console.SetOut(old);
        }
        Assert.Equal("[url] file://" + Application.dataPath + "/torrovik/documentation/files/documentation.html",
            output.ToString().Trim());
    }
}
