/*
 * Spawns, dresses and drives a horse, with an optional rider, in a Unity scene. Initialize and
 * SelectModel load a model prefab from Resources and map its legacy clips to gait keys. They add
 * touch colliders, then ApplyLook rebuilds coat, mane, tack and rider from the RiderProfile
 * indices. Each frame Update reads keys while controls is set, eases speed toward targetSpeed and
 * moves the root by a capsule sweep clamped to the play area and snapped to terrain height. Jump
 * arcs, gait bob and clip choice all go through the visual child, not the root. Update does
 * nothing until Initialize has set profile.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zalnovan
{
public class HorseActor : MonoBehaviour
{
    /// <summary>
    /// Supplies every appearance index used below; those indices go straight into fixed colour and
    /// scale tables, so they must stay within each table's length.
    /// </summary>
    public RiderProfile profile;
    /// <summary>
    /// The instantiated model, a child of this transform; Update only offsets and tilts it locally,
    /// so the root stays on the terrain during jumps.
    /// </summary>
    public GameObject visual;
    /// <summary>
    /// Container for saddle and bridle primitives, parented under visual; ApplyLook skips its
    /// renderers when swapping materials.
    /// </summary>
    public GameObject tack;
    public GameObject rider;
    /// <summary>
    /// Indices 0 and 1 both load the same prefab, and 1 gets extra body scaling; index 4 gets its
    /// own material and an empty tack container.
    /// </summary>
    public int modelIndex = 1;
    /// <summary>
    /// speed is in units per second along transform.forward; turn holds the raw horizontal axis
    /// from the last controlled frame.
    /// </summary>
    public float speed, jumpHeight, turn;
    /// <summary>
    /// controls gates keyboard input, root movement, body roll and hoof sound; without it speed
    /// decays to zero and the root stays put.
    /// </summary>
    public bool mounted, moving, controls;
    /// <summary>
    /// Heading in degrees about world up, accumulated in Update and set directly by Teleport.
    /// </summary>
    public float yaw;
    /// <summary>
    /// Root position at the start of the latest Update, before this frame's movement.
    /// </summary>
    public Vector3 lastPosition;
    /// <summary>
    /// jumpTime of -1 marks the grounded state; otherwise it counts seconds since takeoff, up to
    /// jumpDuration.
    /// </summary>
    float gaitTime, jumpTime = -1f;
    /// <summary>
    /// Key input keeps this within 0..10.5, but SetPace assigns it unclamped.
    /// </summary>
    float targetSpeed;
    float jumpDuration = 1.12f;
    float hoofTime;
    Animation animationPlayer;
    string currentClip = "";
    /// <summary>
    /// Gait key to clip name; when several clips map to one key, the last one loaded wins.
    /// </summary>
    Dictionary<string, string> clips = new Dictionary<string, string>();
    /// <summary>
    /// Coat materials cached per coat index, so switching models or reapplying the look reuses
    /// them.
    /// </summary>
    Dictionary<int, Material> coats = new Dictionary<int, Material>();
    /// <summary>
    /// Parts reparented onto bones no longer sit under tack, so destroying tack would miss them;
    /// this list lets ApplyLook remove them.
    /// </summary>
    List<GameObject> boneAttachments = new List<GameObject>();
    Material leather;
    Material padMat;
    Material maneMat;
    Material warhorseMat;
    Material skinMat, jacketMat, trouserMat, bootMat, helmetMat;
    AudioSource hoofAudio;
    AudioClip hoofClip;
    Vector3 visualBase;
    Countryside world;

    /// <summary>
    /// Normalised jump progress, or -1 on the ground; e.g. jumpTime .56 of 1.12 gives .5, the top
    /// of the arc.
    /// </summary>
    public float JumpPhase { get { return jumpTime < 0 ? -1 : jumpTime / jumpDuration; } }
    public bool Airborne { get { return jumpTime >= 0; } }
    /// <summary>
    /// Uses the same .3, 2.9 and 5.5 thresholds as the clip choice in Update, plus an extra top
    /// label above 8.8 that still plays the Canter clip.
    /// </summary>
    public string Gait { get { return speed < .3f ? "Stůj" : speed < 2.9f ? "Krok" : speed < 5.5f ? "Klus" : speed < 8.8f ? "Cval" : "Trysk"; } }

    /// <summary>
    /// Order matters: CreateModel sets visual for ApplyLook, and MakeHoofSound creates the
    /// AudioSource Update plays through. An unavailable model index falls back to 1.
    /// </summary>
    public void Initialize(RiderProfile p, Countryside terrain)
    {
        profile = p;
        world = terrain;
        modelIndex = Mathf.Clamp(p.model, 0, 5);
        if (!HasModel(modelIndex)) modelIndex = 1;
        CreateModel();
        MakeHoofSound();
        ApplyLook();
    }
    /// <summary>
    /// Indices below 2 are treated as always present; others are probed by loading the prefab, with
    /// the index clamped to 0..5 first.
    /// </summary>
    public bool HasModel(int index)
    {
        if (index < 2) return true;
        string[] names = { "Horse", "Horse", "HorseChi", "HorseAllGaits", "Warhorse", "HorseGameReady" };
        return Resources.Load<GameObject>("Art/" + names[Mathf.Clamp(index, 0, 5)]) != null;
    }
    /// <summary>
    /// Unavailable indices are ignored; destroying visual also removes the tack and rider parented
    /// under it, before ApplyLook rebuilds both.
    /// </summary>
    public void SelectModel(int index)
    {
        if (!HasModel(index)) return;
        modelIndex = index;
        if (visual) Destroy(visual);
        CreateModel();
        ApplyLook();
    }

    void CreateModel()
    {
        string[] names = { "Horse", "Horse", "HorseChi", "HorseAllGaits", "Warhorse", "HorseGameReady" };
        // Indices 0 and 1 share one prefab; they differ only in the scaling applied in ApplyLook.
        string assetName = modelIndex < 2 ? "Horse" : names[modelIndex];
        GameObject asset = Resources.Load<GameObject>("Art/" + assetName);
        // Initialize and SelectModel check HasModel first, so this throws only when the shared
        // prefab used by indices 0 and 1 is absent.
        if (asset == null) throw new System.InvalidOperationException("Chybí model koně: " + assetName);
        visual = Object.Instantiate(asset, transform);
        visual.name = "Kůň · " + assetName;
        visual.transform.localPosition = Vector3.zero;
        visual.transform.localRotation = Quaternion.identity;
        animationPlayer = visual.GetComponentInChildren<Animation>();
        // Play needs an Animation component, so one is added when the prefab has none; it then
        // starts with no clips.
        if (!animationPlayer) animationPlayer = visual.AddComponent<Animation>();
        animationPlayer.cullingType = AnimationCullingType.AlwaysAnimate;
        // Reset so Play does not compare against or look up clip names from the previous model.
        currentClip = "";
        clips.Clear();
        foreach (AnimationClip clip in Resources.LoadAll<AnimationClip>("Art/" + assetName))
        {
            // Preview clips and clips containing "rear" are never registered under any key.
            if (clip.name.StartsWith("__preview__")) continue;
            string lower = clip.name.ToLowerInvariant();
            if (lower.Contains("rear")) continue;
            // Substrings are tested in the order canter, trot, walk, jump, and anything else
            // counts as Idle. For example, "walk_to_canter" maps to Canter because canter is
            // tested first.
            string key = lower.Contains("canter") ? "Canter" : lower.Contains("trot") ? "Trot" : lower.Contains("walk") ? "Walk" : lower.Contains("jump") ? "Jump" : "Idle";
            // Clips must be legacy for the Animation component; Jump holds its last frame and the
            // gaits loop.
            clip.legacy = true; clip.wrapMode = key == "Jump" ? WrapMode.ClampForever : WrapMode.Loop;
            animationPlayer.AddClip(clip, clip.name); animationPlayer[clip.name].wrapMode = key == "Jump" ? WrapMode.ClampForever : WrapMode.Loop;
            clips[key] = clip.name;
        }
        // Disabled so any Animator on the prefab cannot override the legacy clips.
        foreach (Animator animator in visual.GetComponentsInChildren<Animator>()) animator.enabled = false;
        foreach (Renderer r in visual.GetComponentsInChildren<Renderer>()) r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
        // Keeps skinned bounds following the animation so meshes are not culled mid-stride.
        foreach (SkinnedMeshRenderer sm in visual.GetComponentsInChildren<SkinnedMeshRenderer>()) sm.updateWhenOffscreen = true;
        // One box collider for the body, tagged with hoof -1, plus four hoof spheres tagged 0..3
        // for HorseTouch.
        GameObject body = new GameObject("Srst");
        body.transform.SetParent(visual.transform, false);
        body.transform.localPosition = new Vector3(0, 1.08f, -.12f);
        var bodyCollider = body.AddComponent<BoxCollider>();
        bodyCollider.size = new Vector3(.85f, 1.05f, 1.8f);
        body.AddComponent<HorseTouch>().hoof = -1;
        for (int h = 0; h < 4; h++)
        {
            GameObject hoof = new GameObject("Kopyto " + h);
            hoof.transform.SetParent(visual.transform, false);
            // Even h sits on the -x side and h below 2 at the front (+z); e.g. h = 3 gives (.24,
            // .19, -.75).
            hoof.transform.localPosition = new Vector3(h % 2 == 0 ? -.24f : .24f, .19f, h < 2 ? .57f : -.75f);
            var c = hoof.AddComponent<SphereCollider>(); c.radius = .28f;
            hoof.AddComponent<HorseTouch>().hoof = h;
        }
    }
    /// <summary>
    /// Builds an instanced Standard-shader material; smooth feeds _Glossiness.
    /// </summary>
    Material Material(string name, Color color, float smooth = .3f)
    {
        Material m = new Material(Shader.Find("Standard"));
        m.name = name; m.color = color; m.enableInstancing = true;
        m.SetFloat("_Glossiness", smooth);
        return m;
    }
    /// <summary>
    /// Coat 0 uses the baked texture as is. Other coats tint a new texture by mapping each pixel's
    /// grayscale g through Lerp(.32, 1.15, g). For example, g = .5 gives .735, so coat 1 becomes
    /// (.22, .154, .11). Coat must be 0..4.
    /// </summary>
    Material Coat()
    {
        if (coats.TryGetValue(profile.coat, out Material cached)) return cached;
        Material m = Material("Srst", Color.white, .3f);
        Texture2D baked = Resources.Load<Texture2D>("Art/HorseCoat");
        if (profile.coat == 0) m.mainTexture = baked;
        else
        {
            Texture2D coatTexture = new Texture2D(baked.width, baked.height, TextureFormat.RGBA32, true);
            Color[] source = baked.GetPixels();
            Color[] colored = new Color[source.Length];
            Color baseColor = new Color[] { Color.white, new Color(.3f, .21f, .15f), new Color(.12f, .13f, .14f), new Color(.89f, .88f, .83f), new Color(.77f, .65f, .4f) }[profile.coat];
            for (int i = 0; i < source.Length; i++) { float g = source[i].grayscale; float value = Mathf.Lerp(.32f, 1.15f, g); colored[i] = new Color(baseColor.r * value, baseColor.g * value, baseColor.b * value, 1f); }
            coatTexture.SetPixels(colored);
            // Generates mipmaps and marks the texture non-readable, freeing its CPU-side copy.
            coatTexture.Apply(true, true);
            m.mainTexture = coatTexture;
        }
        Texture2D normal = Resources.Load<Texture2D>("Art/HorseNormal");
        // The normal map is optional; without it the coat stays flat-shaded.
        if (normal)
        {
            m.SetTexture("_BumpMap", normal);
            m.SetFloat("_BumpScale", .45f);
            m.EnableKeyword("_NORMALMAP");
        }
        coats[profile.coat] = m;
        return m;
    }
    /// <summary>
    /// Needs breed 0..3 and mane 0..3. Each call recreates the mane material, tack, rider and bone
    /// attachments, then shows the rider only if mounted.
    /// </summary>
    public void ApplyLook()
    {
        if (!visual) return;
        Vector3[] scales = { new Vector3(1, 1, 1), new Vector3(.87f, 1.07f, 1.05f), new Vector3(.95f, 1.09f, 1.04f), new Vector3(.97f, 1.04f, 1.04f) };
        Vector3 bodyScale = scales[profile.breed];
        // Model 1 is narrowed further; e.g. breed 1 becomes (.774, 1.113, 1.071).
        if (modelIndex == 1) bodyScale = Vector3.Scale(bodyScale, new Vector3(.89f, 1.04f, 1.02f));
        visual.transform.localScale = bodyScale;
        maneMat = Material("Hříva", new Color[] { Color.white, new Color(.13f, .12f, .11f), new Color(.98f, .88f, .62f), new Color(.41f, .24f, .15f) }[profile.mane]);
        maneMat.mainTexture = Resources.Load<Texture2D>("Art/HorseHair");
        // Standard shader cutout mode; queue 2450 is the alpha-test queue, so the mane draws after
        // opaque geometry.
        maneMat.SetFloat("_Mode", 1f); maneMat.SetFloat("_Cutoff", .36f); maneMat.EnableKeyword("_ALPHATEST_ON");
        maneMat.renderQueue = 2450;
        foreach (Renderer r in visual.GetComponentsInChildren<Renderer>())
        {
            if (tack && r.transform.IsChildOf(tack.transform)) continue;
            var materials = r.sharedMaterials;
            for (int i = 0; i < materials.Length; i++)
            {
                // An empty slot has no name and reaches the model-4 branch only.
                string n = materials[i] ? materials[i].name : "";
                // Matches both the prefab's material names and the names of materials assigned on
                // an earlier call, so repeated calls swap them again.
                if (n.Contains("Body") || n == "Srst") materials[i] = Coat();
                else if (n.Contains("Mane") || n == "Hříva") materials[i] = maneMat;
                else if (modelIndex == 4)
                {
                    if (!warhorseMat)
                    {
                        warhorseMat = Material("Warhorse PBR", Color.white, .28f);
                        warhorseMat.mainTexture = Resources.Load<Texture2D>("Art/Warhorse_BaseColor");
                        warhorseMat.SetTexture("_BumpMap", Resources.Load<Texture2D>("Art/Warhorse_Normal"));
                        warhorseMat.EnableKeyword("_NORMALMAP");
                    }
                    materials[i] = warhorseMat;
                }
            }
            r.sharedMaterials = materials;
            // These curve renderers show only with braid 0; braided profiles get the sphere
            // bobbles built in BuildTack instead.
            if (r.name.StartsWith("BezierCurve") && !r.name.EndsWith("005")) r.enabled = profile.braid == 0;
        }
        // Bone attachments are destroyed separately, because they no longer sit under tack.
        foreach (GameObject old in boneAttachments) if (old) Destroy(old);
        boneAttachments.Clear();
        if (tack) Destroy(tack);
        if (rider) Destroy(rider);
        BuildTack();
        BuildRider();
        rider.SetActive(mounted);
    }

    /// <summary>
    /// Defaults to the tack container as parent, so it must only be called once tack exists.
    /// </summary>
    GameObject Part(string name, PrimitiveType type, Vector3 p, Vector3 size, Material m, Transform parent = null)
    {
        return Countryside.Shape(name, type, p, size, m, parent ? parent : tack.transform, false);
    }
    void Strap(string name, Vector3 a, Vector3 b, float r, Material m, Transform parent = null) { Countryside.Beam(name, a, b, r, m, parent ? parent : tack.transform); }
    /// <summary>
    /// Model 4 gets an empty tack container and no saddle, bridle or boots; even saddle and bridle
    /// indices pick one leather colour and odd ones the other.
    /// </summary>
    void BuildTack()
    {
        tack = new GameObject("Jezdecká výstroj");
        tack.transform.SetParent(visual.transform, false);
        if (modelIndex == 4) return;
        leather = Material("Sedlová kůže", profile.saddle % 2 == 0 ? Catalog.Hex("#3b251b") : Catalog.Hex("#171b1b"), .35f);
        padMat = Material("Podsedlová dečka", Catalog.PadColors[profile.pad], .1f);
        Material bridle = Material("Uzdečka", profile.bridle % 2 == 0 ? Catalog.Hex("#30231a") : Catalog.Hex("#151b1b"), .3f);
        SaddlePad();
        // s runs -1 then 1 to mirror each side piece across x.
        for (int s = -1; s <= 1; s += 2)
        {
            Part("Bočnice sedla", PrimitiveType.Sphere, new Vector3(s * .34f, 1.37f, -.11f), new Vector3(.12f, .4f, .54f), leather).transform.localRotation = Quaternion.Euler(15, 0, s * -10);
            Strap("Třmenový řemen", new Vector3(s * .39f, 1.47f, -.07f), new Vector3(s * .43f, .9f, -.03f), .014f, leather);
            Strap("Třmen", new Vector3(s * .35f, .88f, -.03f), new Vector3(s * .54f, .88f, -.03f), .018f, world.metal);
        }
        Part("Posedlí", PrimitiveType.Sphere, new Vector3(0, 1.55f, -.14f), new Vector3(.53f, .17f, .66f), leather);
        Part("Zadní rozsocha", PrimitiveType.Sphere, new Vector3(0, 1.6f, -.41f), new Vector3(.57f, .23f, .15f), leather);
        Part("Přední rozsocha", PrimitiveType.Sphere, new Vector3(0, 1.6f, .12f), new Vector3(.46f, .16f, .14f), leather);
        // Without this bone the horse gets no noseband, cheek pieces or reins.
        Transform head = FindBone("Bone.002");
        if (head)
        {
            GameObject fitted = new GameObject("Uzdečka na hlavě");
            fitted.transform.SetParent(tack.transform, false);
            // noseband and paired cheek-pieces follow the head bone
            Strap("Nánosník", new Vector3(-.15f, 1.22f, 1.62f), new Vector3(.15f, 1.22f, 1.62f), .008f, bridle, fitted.transform);
            for (int s = -1; s <= 1; s += 2)
            {
                Strap("Lícnice", new Vector3(s * .16f, 1.24f, 1.6f), new Vector3(s * .15f, 1.74f, 1.34f), .0065f, bridle, fitted.transform);
                // Parented to tack rather than fitted, so this strap's end stays fixed while the
                // head moves.
                Strap("Otěž", new Vector3(s * .17f, 1.24f, 1.61f), new Vector3(s * .2f, 1.81f, .4f), .0045f, bridle);
            }
            // Keeping world position preserves the layout built in tack space while letting these
            // straps follow the head bone.
            fitted.transform.SetParent(head, true);
            boneAttachments.Add(fitted);
        }
        // Boots index 0 uses a default colour; other values index the pad colour table.
        bootMat = Material("Chrániče", profile.boots == 0 ? Catalog.Hex("#2d2923") : Catalog.PadColors[profile.boots], .3f);
        for (int h = 0; h < 4; h++)
        {
            // Same left/right and front/back ordering as the hoof colliders built in CreateModel.
            string bone = h == 0 ? "Bone_L.002" : h == 1 ? "Bone_R.002" : h == 2 ? "Bone_L.005" : "Bone_R.005";
            Transform hoof = FindBone(bone);
            GameObject boot = Part("Chránič", PrimitiveType.Cylinder, new Vector3(h % 2 == 0 ? -.25f : .25f, .38f, h < 2 ? .61f : -.73f), new Vector3(.12f, .13f, .12f), bootMat);
            // A boot whose bone is missing stays static under tack.
            if (hoof) { boot.transform.SetParent(hoof, true); boneAttachments.Add(boot); }
        }
        // Nine bobbles stepping up and forward along the neck; braid 1 gets large ones, higher
        // values small ones.
        if (profile.braid > 0) for (int i = 0; i < 9; i++) Part("Bobík", PrimitiveType.Sphere, new Vector3(0, 1.57f + i * .043f, .45f + i * .06f), Vector3.one * (profile.braid == 1 ? .095f : .045f), leather);
    }

    /// <summary>
    /// Builds a 21 by 11 grid bent into a half-cylinder: columns sweep -90..90 degrees, so the
    /// middle column sits on top at y 1.53 and the edges at x ±.45, y 1.02. Rows run along z from
    /// -.56 to .3, giving 400 triangles.
    /// </summary>
    void SaddlePad()
    {
        int columns = 21, rows = 11;
        Vector3[] vertices = new Vector3[columns * rows];
        Vector2[] uvs = new Vector2[vertices.Length];
        List<int> triangles = new List<int>();
        for (int row = 0; row < rows; row++)
            for (int col = 0; col < columns; col++)
            {
                int index = row * columns + col;
                float angle = -Mathf.PI * .5f + (col / (float)(columns - 1)) * Mathf.PI;
                float length = Mathf.Lerp(-.56f, .3f, row / (float)(rows - 1));
                vertices[index] = new Vector3(Mathf.Sin(angle) * .45f, 1.02f + Mathf.Cos(angle) * .51f, length);
                uvs[index] = new Vector2(col / (float)(columns - 1), row / (float)(rows - 1));
                if (row < rows - 1 && col < columns - 1)
                {
                    triangles.Add(index); triangles.Add(index + columns); triangles.Add(index + 1);
                    triangles.Add(index + 1); triangles.Add(index + columns); triangles.Add(index + columns + 1);
                }
            }
        Mesh mesh = new Mesh { vertices = vertices, uv = uvs, triangles = triangles.ToArray() };
        mesh.RecalculateNormals();
        GameObject pad = new GameObject("Tvarovaná podsedlová dečka");
        pad.transform.SetParent(tack.transform, false);
        pad.AddComponent<MeshFilter>().sharedMesh = mesh;
        pad.AddComponent<MeshRenderer>().sharedMaterial = padMat;
    }
    /// <summary>
    /// Returns the first transform with this exact name in GetComponentsInChildren order, or null
    /// when none matches.
    /// </summary>
    Transform FindBone(string name) { foreach (Transform t in visual.GetComponentsInChildren<Transform>()) if (t.name == name) return t; return null; }
    /// <summary>
    /// Prefers the imported rider prefab; otherwise builds a primitive figure. Skin, breeches and
    /// hair indices must be 0..3.
    /// </summary>
    void BuildRider()
    {
        GameObject asset = Resources.Load<GameObject>("Art/Rider");
        if (asset)
        {
            BuildImportedRider(asset);
            return;
        }
        rider = new GameObject("Jezdkyně");
        rider.transform.SetParent(visual.transform, false);
        // Raised for model 4, which has no saddle.
        if (modelIndex == 4) rider.transform.localPosition = Vector3.up * .14f;
        skinMat = Material("Pleť", new Color[] { Catalog.Hex("#dbad89"), Catalog.Hex("#be8660"), Catalog.Hex("#8d5a3d"), Catalog.Hex("#5c3d2e") }[profile.skin], .2f);
        jacketMat = Material("Jezdecké sako", Catalog.ClothColors[profile.jacket], .1f);
        trouserMat = Material("Rajtky", new Color[] { Catalog.Hex("#d9d0b9"), Catalog.Hex("#a9a69d"), Catalog.Hex("#3c4448"), Catalog.Hex("#eee5d2") }[profile.breeches], .1f);
        Material bootRider = Material("Jezdecké boty", Catalog.Hex("#1a1d1c"), .4f);
        helmetMat = Material("Přilba", Catalog.ClothColors[profile.helmet], .25f);
        Transform R = rider.transform;
        Part("Trup", PrimitiveType.Capsule, new Vector3(0, 2.01f, -.15f), new Vector3(.37f, .31f, .25f), jacketMat, R);
        Part("Pánev", PrimitiveType.Sphere, new Vector3(0, 1.7f, -.19f), new Vector3(.41f, .25f, .32f), trouserMat, R);
        Part("Krk", PrimitiveType.Cylinder, new Vector3(0, 2.31f, -.13f), new Vector3(.12f, .08f, .12f), skinMat, R);
        Part("Hlava", PrimitiveType.Sphere, new Vector3(0, 2.47f, -.1f), new Vector3(.225f, .29f, .23f), skinMat, R);
        Part("Přilba", PrimitiveType.Sphere, new Vector3(0, 2.56f, -.13f), new Vector3(.27f, .2f, .29f), helmetMat, R);
        Part("Kšilt", PrimitiveType.Sphere, new Vector3(0, 2.54f, .01f), new Vector3(.27f, .035f, .18f), helmetMat, R);
        Material hair = Material("Vlasy", new Color[] { Catalog.Hex("#38241b"), Catalog.Hex("#d1b773"), Catalog.Hex("#231d1b"), Catalog.Hex("#9b5332") }[profile.hair]);
        Part("Culík", PrimitiveType.Capsule, new Vector3(0, 2.38f, -.27f), new Vector3(.1f, .16f, .1f), hair, R);
        // Mirrored arms and legs; each limb chain shares end points so the segments join.
        foreach (int s in new int[] { -1, 1 })
        {
            Strap("Nadloktí", new Vector3(s * .16f, 2.18f, -.13f), new Vector3(s * .27f, 1.98f, 0), .07f, jacketMat, R);
            Strap("Předloktí", new Vector3(s * .27f, 1.98f, 0), new Vector3(s * .19f, 1.88f, .38f), .055f, jacketMat, R);
            Part("Ruka", PrimitiveType.Sphere, new Vector3(s * .19f, 1.88f, .38f), new Vector3(.085f, .08f, .12f), bootRider, R);
            Strap("Stehno", new Vector3(s * .18f, 1.7f, -.18f), new Vector3(s * .45f, 1.36f, .18f), .12f, trouserMat, R);
            Strap("Holeň", new Vector3(s * .45f, 1.36f, .18f), new Vector3(s * .44f, .91f, 0), .085f, bootRider, R);
            Part("Bota", PrimitiveType.Sphere, new Vector3(s * .44f, .9f, .06f), new Vector3(.13f, .13f, .29f), bootRider, R);
        }
    }
    /// <summary>
    /// Swaps materials by substrings of the prefab's material names; slots that match none keep
    /// their original material.
    /// </summary>
    void BuildImportedRider(GameObject asset)
    {
        rider = Instantiate(asset, visual.transform);
        rider.name = "Jezdkyně · LushoGames CC0";
        // Model 4 seats the rider higher.
        rider.transform.localPosition = new Vector3(0, modelIndex == 4 ? 1.78f : 1.63f, -.15f);
        rider.transform.localRotation = Quaternion.identity;
        Material skin = Material("Rider skin", new Color[] { Color.white, new Color(.8f, .68f, .55f), new Color(.57f, .43f, .32f), new Color(.36f, .26f, .19f) }[profile.skin], .2f);
        skin.mainTexture = Resources.Load<Texture2D>("Art/RiderBody");
        Material jacket = Material("Rider jacket", Catalog.ClothColors[profile.jacket], .13f);
        Material breeches = Material("Rider breeches", new Color[] { Catalog.Hex("#d9d0b9"), Catalog.Hex("#a9a69d"), Catalog.Hex("#3c4448"), Catalog.Hex("#eee5d2") }[profile.breeches], .1f);
        Material boots = Material("Rider boots", Catalog.Hex("#191d1c"), .35f);
        Material helmet = Material("Rider helmet", Catalog.ClothColors[profile.helmet], .28f);
        Material hair = Material("Rider hair", new Color[] { new Color(.38f, .23f, .14f), new Color(.95f, .77f, .4f), new Color(.13f, .12f, .11f), new Color(.6f, .27f, .12f) }[profile.hair]);
        hair.mainTexture = Resources.Load<Texture2D>("Art/RiderHair");
        hair.SetFloat("_Mode", 1f); hair.SetFloat("_Cutoff", .4f); hair.EnableKeyword("_ALPHATEST_ON");
        hair.renderQueue = 2450;
        foreach (Renderer r in rider.GetComponentsInChildren<Renderer>())
        {
            var materials = r.sharedMaterials;
            for (int i = 0; i < materials.Length; i++)
            {
                string n = materials[i].name;
                if (n.Contains("RiderSkin")) materials[i] = skin;
                else if (n.Contains("RiderJacket")) materials[i] = jacket;
                else if (n.Contains("RiderBreeches")) materials[i] = breeches;
                else if (n.Contains("RiderBoots")) materials[i] = boots;
                else if (n.Contains("RiderHelmet")) materials[i] = helmet;
                else if (n.Contains("RiderHair")) materials[i] = hair;
            }
            r.sharedMaterials = materials;
        }
    }
    public void SetMounted(bool value)
    {
        mounted = value;
        if (rider) rider.SetActive(value);
    }
    /// <summary>
    /// Clears speed, target, jump state and height; setting lastPosition to pos makes any position
    /// delta read zero after the move.
    /// </summary>
    public void Teleport(Vector3 pos, float heading = 0)
    {
        transform.position = pos;
        yaw = heading;
        transform.rotation = Quaternion.Euler(0, yaw, 0);
        speed = targetSpeed = 0;
        jumpTime = -1;
        jumpHeight = 0;
        lastPosition = pos;
    }
    /// <summary>
    /// Only starts from the ground above speed 2.5, which includes a fast walk; the Jump clip is
    /// restarted instead of cross-faded.
    /// </summary>
    public void Jump()
    {
        if (jumpTime < 0 && speed > 2.5f)
        {
            jumpTime = 0;
            Play("Jump", true);
        }
    }
    /// <summary>
    /// Applied unclamped; it takes effect only while controls is set, since otherwise speed decays
    /// to zero.
    /// </summary>
    public void SetPace(float pace) { targetSpeed = pace; }
    void Update()
    {
        if (profile == null) return;
        // Caps the step at .05 s, so one long frame at speed 10 moves at most .5 units and the
        // collision sweep stays short.
        float dt = Mathf.Min(Time.deltaTime, .05f);
        lastPosition = transform.position;
        if (controls)
        {
            // Holding forward raises the target by 3.2 per second up to 10.5; holding back lowers
            // it by 5.5 per second.
            if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow)) targetSpeed = Mathf.Min(10.5f, targetSpeed + dt * 3.2f);
            if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow)) targetSpeed = Mathf.Max(0, targetSpeed - dt * 5.5f);
            // Presets 1.8, 4 and 7 equal the reference speeds in Play, so walk, trot and canter
            // clips play at rate 1 there.
            if (Input.GetKeyDown(KeyCode.Alpha1)) targetSpeed = 1.8f;
            if (Input.GetKeyDown(KeyCode.Alpha2)) targetSpeed = 4f;
            if (Input.GetKeyDown(KeyCode.Alpha3)) targetSpeed = 7f;
            if (Input.GetKeyDown(KeyCode.Alpha4)) targetSpeed = 10f;
            if (Input.GetKeyDown(KeyCode.X)) targetSpeed = 0;
            turn = Input.GetAxisRaw("Horizontal");
            if (Input.GetKeyDown(KeyCode.Space)) Jump();
            // Turn rate falls from 130 to 70 degrees per second as speed rises to 10; e.g. speed 5
            // gives 100.
            yaw += turn * dt * Mathf.Lerp(130, 70, speed / 10);
            transform.rotation = Quaternion.Euler(0, yaw, 0);
        }
        // Accelerates at 2 per second and slows at 4 per second.
        speed = Mathf.MoveTowards(speed, controls ? targetSpeed : 0, dt * (targetSpeed > speed ? 2f : 4f));
        if (controls)
        {
            // Clamped to the play area, with y snapped to terrain, so jump height lives only in
            // the visual offset.
            Vector3 motion = MoveWithCollisions(transform.forward * speed * dt);
            motion.x = Mathf.Clamp(motion.x, -210, 210);
            motion.z = Mathf.Clamp(motion.z, -145, 205);
            motion.y = Countryside.Height(motion.x, motion.z);
            transform.position = motion;
        }
        if (jumpTime >= 0)
        {
            jumpTime += dt;
            // Sine arc peaking at 1.42 halfway through; e.g. jumpTime .28 gives phase .25 and a
            // height of about 1.0.
            jumpHeight = Mathf.Sin(Mathf.PI * Mathf.Clamp01(jumpTime / jumpDuration)) * 1.42f;
            if (jumpTime >= jumpDuration) { jumpTime = -1; jumpHeight = 0; }
        }
        // A minimum rate of .4 keeps the phase advancing at rest.
        gaitTime += dt * Mathf.Max(.4f, speed) * 2.8f;
        if (visual)
        {
            // Bob amplitude is .012 at a walk and .035 above it; at rest a slow Time-based
            // breathing motion of .004 runs instead.
            float gait = speed > .3f ? Mathf.Sin(gaitTime) * (speed < 2.9f ? .012f : .035f) : Mathf.Sin(Time.time * 1.5f) * .004f;
            visual.transform.localPosition = new Vector3(0, jumpHeight + gait, 0);
            // Pitch goes from -12 degrees at takeoff through 0 at the peak to +12 at landing; roll
            // leans into turns, up to 4 degrees.
            visual.transform.localRotation = Quaternion.Euler(jumpTime >= 0 ? -Mathf.Cos(JumpPhase * Mathf.PI) * 12 : 0, 0, controls ? -turn * Mathf.Min(4, speed * .5f) : 0);
        }
        if (!Airborne)
        {
            // Skipped while airborne so the Jump clip is not cross-faded away.
            Play(speed < .3f ? "Idle" : speed < 2.9f ? "Walk" : speed < 5.5f ? "Trot" : "Canter");
        }
        // The rider tilts 20 degrees in the air; otherwise it sways with the gait phase by up to 4
        // degrees.
        if (mounted && rider) rider.transform.localRotation = Quaternion.Euler(Airborne ? 20 : Mathf.Sin(gaitTime) * Mathf.Min(4, speed), 0, 0);
        if (controls && speed > .3f && !Airborne)
        {
            hoofTime += dt;
            // Hoof interval shrinks from .48 s at rest to .13 s at speed 10; e.g. speed 5 gives
            // about .3 s.
            if (hoofTime > Mathf.Lerp(.48f, .13f, speed / 10))
            {
                hoofTime = 0;
                hoofAudio.pitch = Random.Range(.88f, 1.12f);
                hoofAudio.PlayOneShot(hoofClip, profile.volume * .4f);
            }
        }
    }
    /// <summary>
    /// Sweeps a capsule of radius .42 from .44 to 1.48 above the feet (raised by jumpHeight)
    /// against the solid layer, ignoring triggers, with up to three slide steps. Each hit advances
    /// to contact minus a .025 skin, then projects the leftover onto the hit plane, flattened.
    /// Leftover motion after three hits is dropped.
    /// </summary>
    Vector3 MoveWithCollisions(Vector3 motion)
    {
        Vector3 position = transform.position;
        for (int attempt = 0; attempt < 3 && motion.sqrMagnitude > .0000001f; attempt++)
        {
            float distance = motion.magnitude;
            Vector3 direction = motion / distance;
            Vector3 bottom = position + Vector3.up * (jumpHeight + .44f);
            Vector3 top = position + Vector3.up * (jumpHeight + 1.48f);
            RaycastHit hit;
            if (!Physics.CapsuleCast(bottom, top, .42f, direction, out hit, distance + .025f, 1 << Countryside.SolidLayer, QueryTriggerInteraction.Ignore))
            {
                position += motion; break;
            }
            float allowed = Mathf.Max(0, hit.distance - .025f);
            position += direction * allowed;
            motion = Vector3.ProjectOnPlane(direction * Mathf.Max(0, distance - allowed), hit.normal);
            motion.y = 0;
            // A hit more head-on than about 70 degrees from the surface stops the horse. For
            // example, a wall struck square gives dot 1 and stops it, while a 20-degree graze
            // gives about .34 and slides.
            if (Vector3.Dot(direction, -hit.normal) > .35f) { targetSpeed = 0; speed = 0; }
        }
        return position;
    }
    /// <summary>
    /// Keys with no registered clip do nothing, so models without a Jump clip jump without
    /// animation.
    /// </summary>
    void Play(string key, bool restart = false)
    {
        if (!animationPlayer || !clips.TryGetValue(key, out string clip))
            return;
        if (restart)
        {
            animationPlayer.Stop();
            animationPlayer.Play(clip);
            currentClip = clip;
            return;
        }
        // Cross-fades only on a clip change or when the state has stopped, so calling this every
        // frame does not restart the clip.
        if (currentClip != clip || !animationPlayer[clip].enabled)
        {
            animationPlayer.CrossFade(clip, .22f);
            currentClip = clip;
        }
        AnimationState state = animationPlayer[clip];
        // Playback rate is speed over the gait's reference speed, clamped to .6..1.5; e.g. a
        // canter at speed 10 plays at about 1.43.
        if (state != null && key != "Idle" && key != "Jump")
            state.speed = Mathf.Clamp(speed / (key == "Walk" ? 1.8f : key == "Trot" ? 4 : 7), .6f, 1.5f);
    }
    /// <summary>
    /// Builds a .15 s mono click at 22050 Hz from a 127 Hz sine plus noise, decaying by e^(-45t) to
    /// about .001 at the end. The fixed seed gives the same sound each run.
    /// </summary>
    void MakeHoofSound()
    {
        float[] samples = new float[3300];
        System.Random rng = new System.Random(41);
        for (int i = 0; i < samples.Length; i++)
        {
            float t = i / 22050f;
            samples[i] = (Mathf.Sin(t * 800) * .55f + (float)(rng.NextDouble() * 2 - 1) * .4f) * Mathf.Exp(-t * 45) * .6f;
        }
        hoofClip = AudioClip.Create("Kopyta", samples.Length, 1, 22050, false);
        hoofClip.SetData(samples, 0);
        hoofAudio = gameObject.AddComponent<AudioSource>();
        // Fully 2D, so hoof volume ignores the listener's distance.
        hoofAudio.spatialBlend = 0;
    }
}
}
