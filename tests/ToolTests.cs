/*
 * Exercises the editor tools, UI helpers, framework layer and geometry types through the
 * EngineHost harness, which steps frames, waits and presses keys in-process. The small helpers
 * shorten frame stepping, join several values into one comparable string, enter keys on board
 * cells and verify previews. TempData gives each file-writing test its own copy of Resources, and
 * that test deletes the copy afterwards. Tests build GameObject trees by hand where a component
 * expects specific children. V and M are minimal View and Model subclasses that record calls, so
 * binding and lifecycle order can be asserted as a single string.
 */
using System;
using System.IO;
using System.Net;
using RalsaLio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using E = UnityEngine.EventSystems.EventTriggerType;
using L = RalsaLio.ResourceLocation;

public class ToolTests
{
    /// <summary>
    /// Digit is the preview container inside the board prefab that Previews inspects.
    /// </summary>
    private const string Board = "Canvas/GameObject qipan(Clone)/", Digit = Board + "GameObject digit";

    /// <summary>
    /// Joins values with single spaces so several results compare in one Assert.Equal, e.g.
    /// S("BOOM", true) gives "BOOM True".
    /// </summary>
    private static string S(params object[] a) => string.Join(" ", a);

    /// <summary>
    /// The default of one frame lets a click or key press take effect before the next assertion.
    /// </summary>
    private static void F(int n = 1) => EngineHost.RunFrames(n);

    private static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// The GUID name makes each call's directory unique, so repeated runs never share saved files;
    /// the caller owns deletion.
    /// </summary>
    private static string TempData()
    {
        string dir = Path.GetTempPath() + Guid.NewGuid();
        Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(AppContext.BaseDirectory + "Resources", dir + "/Resources");
        return dir;
    }

    /// <summary>
    /// Digit characters map to KeyCode names Alpha0 to Alpha9 and any other character to the
    /// KeyCode of the same name, e.g. '4' gives Alpha4 and 'B' gives B. One frame then lets the
    /// editor handle the press.
    /// </summary>
    private static void Key(int r, int c, char k)
    {
        Play.Event(Play.Piece(Play.At(r, c)), E.PointerClick);
        EngineHost.PressKey(Enum.Parse<KeyCode>(char.IsDigit(k) ? "Alpha" + k : "" + k));
        F();
    }

    /// <summary>
    /// Returns true only when the container holds exactly 120 children and each of the 50 previews
    /// (children 70 to 119) sits above column n/5 of row 0, raised by 120 plus 120 per slot n%5,
    /// showing the image the model predicts. For example, n = 12 gives column 2, slot 2 and a y
    /// offset of 360. Because &amp;= does not short-circuit, every slot is visited, so a smaller
    /// container throws from GetChild instead of returning false.
    /// </summary>
    private static bool Previews(GuanjiaModel g)
    {
        Transform digit = Play.Find(Digit).transform;
        bool all = digit.childCount == 120;
        for (int n = 0, i; n < 50; n++)
        {
            Transform p = digit.GetChild(70 + n);
            all &= p.localPosition == Play.At(0, n / 5).UI.transform.localPosition + new Vector3(0, 120 + n % 5 * 120, 0) && p.Find("Image " + g.PreviewItemValue(n / 5, n % 5, out i)).gameObject.activeSelf;
        }
        return all;
    }

    [Fact]
    public void LevelEditorPreviewsEditsStepsBackAndSavesWhatTheLevelLoads()
    {
        string dir = TempData(), tool = "Canvas/Panel editor tool(Clone)/", seen = "";
        try
        {
            // The editor flag, data path and random seed are set through the start callback; the
            // fixed seed keeps the board repeatable, so the exact values asserted below hold.
            Play.Start(() => { LevelEditor.EnableEditor = true; EngineHost.DataPath = dir; UnityEngine.Random.InitState(3); });
            Play.EnterLevel(1);
            // In level 1, pressing B on cell (0,0) must make it a BOOM piece with an ice block at
            // that cell.
            Key(0, 0, 'B');
            Assert.Equal("BOOM True", S(Play.At(0, 0).qiziType, Play.Game().qipanView.iceBlockArr[0][0] != null));
            Play.EnterLevel(2);
            var g = Play.Game().guanjiaModel;
            Assert.True(Previews(g));
            Play.Event(Board + "GameObject layout/layout item(Clone)#35", E.PointerClick);
            // Digits 1, 2, 4 and 8 give those values, while 9 and 0 give 16 and 32. H, V and B
            // change the type but keep 32, and S gives value 1000. Each entry records the type's
            // first letter plus the value.
            foreach (char k in "124890HVBS")
            {
                Key(0, 9, k);
                seen += Play.At(0, 9).qiziType.ToString()[0] + "" + Play.At(0, 9).Value + " ";
            }
            Assert.Equal("N1 N2 N4 N8 N16 N32 H32 V32 B32 S1000 ", seen);

            // before and after hold the preview at column 9, slot 0; v keeps the value of (0,8)
            // for the undo check.
            int before, after, v = Play.At(0, 8).Value;
            g.PreviewItemValue(9, 0, out before);
            Play.Swap(Play.At(0, 9), Play.At(0, 8));
            // The wait lets the swap resolve before the preview is read again, which must now be
            // higher.
            EngineHost.Wait(20);
            g.PreviewItemValue(9, 0, out after);
            Assert.True(after > before);
            // Step back must restore the earlier preview, keep every preview correct, turn (0,9)
            // back to SUPER and return (0,8) to its old value.
            Play.Click(tool + "Button step back");
            F();
            g.PreviewItemValue(9, 0, out after);
            Assert.Equal(S(before, true, "SUPER", v), S(after, Previews(g), Play.At(0, 9).qiziType, Play.At(0, 8).Value));
            Play.Click(tool + "Button hide");
            // The state is read between hide and show, so both transitions are checked.
            bool shown = Play.Find(Digit).activeSelf;
            Play.Click(tool + "Button show");
            Assert.Equal("False True", S(shown, Play.Find(Digit).activeSelf));
            // Saving writes into the temporary DataPath, which the restart below reads again.
            Play.Click(tool + "Button save");

            // Restarting on the same DataPath shows that level 2 loads the saved edits: 69 layout
            // items, no ice at (3,5), ice kept at (3,4) and 32 at (0,9).
            Play.Restart(null, () => EngineHost.DataPath = dir);
            var view = Play.EnterLevel(2);
            Assert.Equal("69 True False 32", S(Play.Find(Board + "GameObject layout").transform.childCount, view.iceBlockArr[3][5] == null, view.iceBlockArr[3][4] == null, Play.At(0, 9).Value));
        }
        finally
        {
            // The temporary copy is removed even when an assertion fails.
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void ToastsDialogScreenshotsShakeParticlesAndBlendShapeLog()
    {
        Play.Start();
        Toast.Show("hi");
        Toast.Show("Prefabs/Image energy full toast", 1);
        // After one wait the prefab toast shown with 1 is already gone while the text toast
        // remains; one more wait removes that too.
        EngineHost.Wait(1);
        Assert.Equal("hi True", S(Play.Text("Canvas top/Image toast(Clone)"), EngineHost.Find("Canvas top/Image energy full toast(Clone)") == null));
        EngineHost.Wait(1);
        Assert.Null(EngineHost.Find("Canvas top/Image toast(Clone)"));

        // UIMgr expects an Image Toast with a Text child and a Dialog holding Text, Yes and No, so
        // this hierarchy is built before the component is added.
        GameObject root = new GameObject("UI"), toast = Child(root, "Image Toast"), text = Child(toast, "Text");
        toast.AddComponent<Image>();
        text.AddComponent<Text>();
        text.AddComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        var ui = root.AddComponent<UIMgr>();
        ui.dialog = Child(root, "Dialog");
        Child(ui.dialog, "Text").AddComponent<Text>();
        ui.yesBtn = Child(ui.dialog, "Yes").AddComponent<Button>();
        ui.cancelBtn = Child(ui.dialog, "No").AddComponent<Button>();
        F();
        UIMgr.Instance.ShowToast("hello");
        // The ContentSizeFitter sizes the text to its preferred width, which is expected to be 35
        // for "hello".
        Assert.Equal("hello 35", text.GetComponent<Text>().text + " " + ((RectTransform)text.transform).sizeDelta.x);
        EngineHost.Wait(3);
        // Three waits fade both renderers fully out (alpha sum 0 to three places); a new toast
        // then resets the text alpha to 1.
        Assert.Equal(0, toast.GetComponent<CanvasRenderer>().GetAlpha() + text.GetComponent<CanvasRenderer>().GetAlpha(), 3);
        ui.ShowToast("again");
        Assert.Equal(1, text.GetComponent<CanvasRenderer>().GetAlpha(), 3);

        Transform shaken = new GameObject("s").transform;
        Vector3 at = shaken.localPosition = new Vector3(5, 5, 0);
        var shake = shaken.gameObject.AddComponent<Shake>();
        (shake.startFrequency, shake.endFrequency, shake.duration, shake.range) = (20, 10, 1, new Vector3(10, 10, 0));
        float moved = 0;
        for (int n = 0; n < 60; n++)
        {
            F();
            moved = Math.Max(moved, (shaken.localPosition - at).magnitude);
        }
        // Over sixty frames some displacement must occur, and the transform must end exactly at
        // its start with no leftover offset.
        Assert.True(moved > 0.01f && shaken.localPosition == at);

        GameObject fx = new GameObject("fx"), a = Child(fx, "a");
        ParticleSystem pa = a.AddComponent<ParticleSystem>(), pb = Child(fx, "b").AddComponent<ParticleSystem>();
        var psr = a.AddComponent<ParticleSystemRenderer>();
        psr.velocityScale = 3;
        pb.startSize = 4;
        fx.AddComponent<ScaleParticles>().ScaleSize = 2;
        F();
        // Scale 2 applies to both child systems: a's start size ends at 2 and its renderer's
        // length scale at 4, velocity scale 3 becomes 6, and b's start size 4 becomes 8.
        Assert.Equal("2 4 6 8", string.Format("{0:0.##} {1:0.##} {2:0.##} {3:0.##}", pa.startSize, psr.lengthScale, psr.velocityScale, pb.startSize));

        var mesh = new Mesh();
        mesh.AddBlendShapeFrame("smile", 100, null, null, null);
        mesh.AddBlendShapeFrame("blink", 100, null, null, null);
        var head = new GameObject("head");
        Child(head, "face").AddComponent<SkinnedMeshRenderer>().sharedMesh = mesh;
        // Console output is captured so the log of each skinned mesh and its blend-shape names can
        // be checked; stdout is restored right after the frame.
        TextWriter console = Console.Out, log = new StringWriter();
        Console.SetOut(log);
        head.AddComponent<Test>();
        F();
        Console.SetOut(console);
        Assert.Contains("face\n    smile\n    blink\n", log.ToString());

        // Screenshots are expected in a Screenshot folder under PersistentDataPath, so DataPath is
        // pointed there.
        string shots = EngineHost.DataPath = EngineHost.PersistentDataPath + "/Screenshot";
        Directory.CreateDirectory(shots);
        var hidden = new GameObject("ui");
        var tool = ScreenshotTool.Instance;
        tool.Screenshot();
        // The object named ui must be inactive during the plain capture and active again one frame
        // later.
        bool during = hidden.activeSelf;
        F();
        Assert.Equal("False True", S(during, hidden.activeSelf));
        string shot = Assert.Single(Directory.GetFiles(shots));
        Assert.Equal(new byte[] { 0, 0, 7, 128, 0, 0, 4, 56 }, File.ReadAllBytes(shot)[16..24]);
        File.Delete(shot);
        // The first file was deleted, so a single file shows this call saved exactly one.
        tool.ScreenshotWithUI();
        F();
        Assert.Single(Directory.GetFiles(shots));
        Directory.Delete(shots, true);

        string said = "";
        // No must run the cancel action and close the dialog while leaving its text; a second
        // dialog with a null cancel action still runs its yes action.
        ui.ShowDialog("sure?", () => said += "yes ", () => said += "no ");
        Play.Click("UI/Dialog/No");
        Assert.Equal("sure? False", S(Play.Text("UI/Dialog/Text"), ui.dialog.activeSelf));
        ui.ShowDialog("again?", () => said += "ok", null);
        Play.Click("UI/Dialog/Yes");
        Assert.Equal("no ok", said);
    }

    /// <summary>
    /// Init, UpdateView and the argument type of any bound call are appended to log, so lifecycle
    /// order can be asserted as a single string; b and r are filled by the UI bind file.
    /// </summary>
    public class V : View<V>
    {
        public string log = "";
        public GameObject b, r;
        protected override void Init() { log += "init "; }
        protected override void UpdateView() { log += "update "; }
        public void On(object o) { log += o.GetType().Name + " "; }
    }

    public class M : Model
    {
        private int n;
        /// <summary>
        /// Each set raises two notifications carrying the new value: N drives the text bind and E
        /// drives the method bind.
        /// </summary>
        public int N { get => n; set { n = value; NotifyVisitor("N", n); NotifyVisitor("E", n); } }
    }

    /// <summary>
    /// A blank texture of the given size lets each loader be identified by the width and height it
    /// reports.
    /// </summary>
    private static byte[] Png(int w, int h) => new Texture2D(w, h).EncodeToPNG();

    [Fact]
    public void FrameworkMessagesBindsViewsResourcesScenesAndSchedules()
    {
        string dir = TempData(), res = dir + "/Resources/", msgs = "", got = "";
        Play.Start(() => EngineHost.DataPath = dir);
        File.WriteAllText(res + "bind.json", "[{'ProtertyName':'N','UiRelativePath':'T','BindType':'Text'},{'ProtertyName':'E','MethodName':'On','BindType':'Method'}]");
        // The view is rooted at Canvas/X. A click on B calls On and B is stored in b, the root
        // goes into r, and a tap on P calls On.
        File.WriteAllText(res + "ui.json", "{'hierachyPath':'Canvas/X','uiBinds':[{'relativePath':'B','methodType':'Click','methodName':'On','fieldName':'b'},{'relativePath':'root','methodType':'Get','fieldName':'r'},{'relativePath':'P','methodType':'Tap','methodName':'On'}]}");
        // Each location gets a PNG of a distinct size, so the results below identify which loader
        // answered.
        File.WriteAllBytes(res + "p.png", Png(9, 8));
        File.WriteAllBytes(Directory.CreateDirectory(dir + "/StreamingAssets").FullName + "/s.png", Png(3, 2));
        File.WriteAllBytes(dir + "/sd.png", Png(5, 4));

        var mm = Singleton<MessageManager>.Instance;
        mm.AddMessageHandler("T", o => msgs += "a" + o[0]);
        mm.AddMessageHandler("T", o => msgs += "b" + o.Length);
        mm.SendMessage("T", 1, 2);
        mm.SendMessage("U", 3);
        // Both T handlers run in order with the sent arguments ("a1", then "b2" from the argument
        // count); U has no handler and adds nothing.
        Assert.Equal("a1b2", msgs);

        var m = new M();
        var bound = V.CreateByPrefab(null, "Prefabs/digit", "Canvas");
        bound.BindData(m, "bind");
        string t = "Canvas/digit(Clone)/T", first = Play.Text(t);
        m.N = 5;
        // Binding shows the initial 0 and updates to 5 after the set; Init runs once and the E
        // method bind receives an Int32.
        Assert.Equal("0 5 init Int32 ", S(first, Play.Text(t), bound.log));
        bound.Destroy();
        F();
        // Setting N again after Destroy and a frame must not throw on the destroyed view.
        m.N = 6;

        var x = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/score"));
        x.name = "X";
        x.transform.SetParent(Play.Find("Canvas").transform, false);
        Assert.Same(x, V.CreateWithoutUIBind(null, "Canvas/X").mRootGO);
        // Repeated calls on an existing path both return the scene object X rather than creating
        // copies.
        Assert.Same(x, V.CreateWithoutUIBind(null, "Canvas/X").mRootGO);
        var v = V.Create(null, "ui");
        Assert.Same(x, v.r);
        Assert.False(x.activeSelf);
        v.Show();
        Play.Click("Canvas/X/B");
        Play.Event("Canvas/X/P", E.PointerClick);
        // X stays inactive until Show, which runs Init and UpdateView; the click then passes a
        // GameObject to On and the tap passes a PointerEventData.
        Assert.Equal("init update GameObject PointerEventData ", v.log);

        var shown = V.AsyncCreate(null, "Prefabs/Prop/Image hammer");
        shown.Show();
        var hidden = V.AsyncCreate(null, "Canvas top", "Prefabs/score");
        var bind = V.AsyncCreateWithUIBind(null, "Prefabs/Success/Image item", "ui");
        F();
        // After one frame each async view exists under its parent. Only the one that was shown is
        // active and has logged init and update, and the bind version fills b from its own child
        // B.
        Assert.Equal("True True True init update  True False", S(Play.Find("Canvas/Image hammer(Clone)") == shown.mRootGO, Play.Find("Canvas top/score(Clone)") == hidden.mRootGO, Play.Find("Canvas/Image item(Clone)/B") == bind.b, shown.log, shown.mRootGO.activeSelf, hidden.mRootGO.activeSelf));

        var rm = Singleton<ResourceManager>.Instance;
        rm.Load("p.png", L.Resources);
        // Port 0 makes the OS pick a free port, which is released and then reused as the
        // HttpListener prefix.
        var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        var http = new HttpListener();
        http.Prefixes.Add(url);
        http.Start();
        // The single web request is answered with a 7x6 PNG.
        http.GetContextAsync().ContinueWith(c => c.Result.Response.Close(Png(7, 6), false));
        foreach (var (path, at) in new[] { ("p.png", L.Resources), ("Textures/money.png", L.Resources), ("s.png", L.StreamingAssets), (dir + "/sd.png", L.SDCard), (url + "w.png", L.Web) })
        {
            rm.LoadAsyn(path, at, w => got += w.Texture.width + "x" + w.Texture.height + " ");
        }
        // Only p.png, already loaded once above, reports immediately; even the other Resources
        // path waits for a frame.
        Assert.Equal("9x8 ", got);
        F(2);
        http.Stop();
        // Two frames deliver every load in the order it was issued, including the web response.
        Assert.Equal("9x8 64x64 3x2 5x4 7x6 ", got);

        int every = 0, inScene = 0;
        Action count = () => every++;
        var sm = ScheduleMgr.Instance;
        sm.AddUpdateEvent(count);
        sm.AddUpdateEventInCurrentScene(() => inScene++);
        F(2);
        SceneMgr.Instance.LoadScene("Choose");
        F();
        var slider = Play.Find("Canvas/Slider").GetComponent<Slider>();
        float filled = 0;
        // The Loading scene is stepped for at most 60 frames, recording the slider value, which
        // must reach 1 before the switch.
        for (int n = 0; n < 60 && EngineHost.ActiveScene == "Loading"; n++)
        {
            filled = slider.value;
            F();
        }
        sm.RemoveUpdateEvent(count);
        int stopped = every;
        F(2);
        // The scene-scoped callback ran only during the two frames before LoadScene, so inScene
        // stays 2; after removal, every does not change.
        Assert.Equal(S("Choose", 1, 2, true, stopped), S(EngineHost.ActiveScene, filled, inScene, every > 30, every));

        float progress = 0;
        // An empty list reports progress 1 at once.
        ResMgr.Instance.PreLoadResource(new string[0], p => progress = p);
        Assert.Equal(1, progress);
        Directory.Delete(dir, true);
        // The temporary copy is gone, so DataPath goes back to the build directory before loading
        // real textures.
        EngineHost.DataPath = AppContext.BaseDirectory;
        ResMgr.Instance.PreLoadResource(new[] { "Textures/item_3", "Textures/item_4" }, p => progress = p);
        Assert.InRange(progress, 0.01f, 0.5f);
        EngineHost.Wait(1);
        Assert.Same(Resources.Load("Textures/item_4"), ResMgr.Load<Texture2D>("Textures/item_4"));
        Assert.Null(ResMgr.Load<GameObject>("Textures/item_4"));
        // Progress is partial right after the call and 1 after a wait; a cached load returns the
        // same object as Resources.Load, and asking for the wrong type yields null.
        Assert.Equal(1, progress);
    }

    /// <summary>
    /// Endpoints get the offsets y and -y, so the midpoint stays on the XZ plane.
    /// </summary>
    private static LineSegment Xz(float a, float b, float c, float d, float y = 0) => new LineSegment(new Vector3(a, y, b), new Vector3(c, -y, d));

    private static LineSegment Xy(float a, float b, float c, float d, float z = 0) => new LineSegment(new Vector3(a, b, z), new Vector3(c, d, -z));

    private static LineSegment2D P(float a, float b, float c, float d) => new LineSegment2D(new Vector2(a, b), new Vector2(c, d));

    [Fact]
    public void SegmentsIntersectAngleAndDistance()
    {
        LineSegment d = Xz(0, 0, 2, 2), along = Xz(1, -1, 1, 1), x = Xy(0, 0, 10, 0);
        Assert.True(d.IsIntersect(Xz(0, 2, 2, 0, 5)));
        Assert.True(along.IsIntersect(Xz(0, 0, 2, 0)));
        Assert.True(Xz(0, 0, 2, 0).IsIntersect(along));
        Assert.False(along.IsIntersect(Xz(0, 2, 2, 2)));
        // (1,0)-(3,2) is parallel to d and offset from it, so they miss.
        Assert.False(d.IsIntersect(Xz(1, 0, 3, 2)));
        // The reversed segment, at about 222 degrees, lies within 10 degrees of d at 45, so
        // direction counts modulo 180; the vertical one is 45 degrees off.
        Assert.True(d.IsAngleLessThan(Xz(0, 0, -1, -0.9f), 10));
        Assert.False(d.IsAngleLessThan(Xz(0, 0, 0, 1), 10));
        // The point's z has no effect: (5,1,9) is 1 from the segment in XY although about 9.06 in
        // 3D. (12,1,0) is about 2.24 from the end at (10,0), so the distance is clamped to the
        // segment, not the whole line.
        Assert.True(x.IsDistanceLessThan(new Vector3(5, 1, 9), 2));
        Assert.False(x.IsDistanceLessThan(new Vector3(5, 3, 0), 2));
        Assert.False(x.IsDistanceLessThan(new Vector3(12, 1, 0), 2));

        LineSegment2D s = P(0, 0, 2, 2), up = P(1, -1, 1, 1), h = P(0, 0, 10, 0);
        Assert.True(s.IsIntersect(Xy(0, 2, 2, 0, 5)));
        Assert.True(up.IsIntersect(Xy(0, 0, 2, 0)));
        Assert.False(up.IsIntersect(Xy(0, 2, 2, 2)));
        Assert.False(s.IsIntersect(Xy(1, 0, 3, 2)));
        Assert.Equal(90, up.Angle);
        // The segment from (0,0) to (0.05,-1) is about 3 degrees from vertical modulo 180;
        // (0,2)-(2,0) differs from vertical by 45 degrees.
        Assert.True(up.IsAngleLessThan(Xy(0, 0, 0.05f, -1), 10));
        Assert.False(up.IsAngleLessThan(Xy(0, 2, 2, 0), 10));
        Assert.True(h.IsDistanceLessThan(new Vector2(5, 1), 2));
        Assert.False(h.IsDistanceLessThan(new Vector2(5, 3), 2));
        Assert.False(h.IsDistanceLessThan(new Vector2(12, 1), 2));
        // Distance gives 3, the perpendicular distance to the line through h, although the end at
        // (10,0) is about 10.4 away, whereas IsDistanceLessThan rejects (12,1).
        Assert.Equal(3, h.Distance(new Vector2(20, -3)));
    }
}
