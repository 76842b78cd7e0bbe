/*
 * Builds a whole riding landscape procedurally and then lays out courses on it. Build seeds
 * Unity's random generator and creates materials, terrain, lighting, two fenced arenas, a stable
 * yard, trees, vegetation, rocks and a worn route. Its last step creates courseRoot, which
 * MakeCourse needs. The static Height function is the one terrain formula: the ground mesh, At,
 * fences, trees and gate positions all sample it, so props sit on the surface. MakeCourse fills
 * the public gates list, and Highlight recolours the guide rings of those gates.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zalnovan
{
    public class Countryside : MonoBehaviour
    {
        /// <summary>
        /// Layer index given to every object that should block movement: Shape objects built with
        /// solid set, and each fence's single box collider.
        /// </summary>
        public const int SolidLayer = 8;
        public Material wood, cream, dark, sand, leaf, stone, metal;
        private Material bark, foliage;
        public Transform courseRoot;
        /// <summary>
        /// Shared meshes for the one template oak that Trees bakes; every placed tree points at
        /// these two meshes rather than owning copies.
        /// </summary>
        private Mesh trunkMesh, crownMesh;
        private readonly List<Material> materials = new List<Material>();
        /// <summary>
        /// Rebuilt by each MakeCourse call in course order; Highlight indexes into it, so the index
        /// passed there is a position in this list.
        /// </summary>
        public readonly List<CourseGate> gates = new List<CourseGate>();
        /// <summary>
        /// Closed loop of the cross-country route in x/z, since the last point repeats the first.
        /// It is used for the cross-country gate positions, for the worn path strips, and for
        /// keeping trees and rocks clear of the route.
        /// </summary>
        static readonly Vector2[] CrossPath = { new Vector2(0, 48), new Vector2(0, 76), new Vector2(18, 108), new Vector2(60, 132), new Vector2(101, 98), new Vector2(89, 60), new Vector2(42, 45), new Vector2(0, 48) };

        /// <summary>
        /// Lifts an x/z point onto the terrain, with y as an extra height above the ground.
        /// </summary>
        public static Vector3 At(float x, float z, float y = 0f)
        {
            return new Vector3(x, Height(x, z) + y, z);
        }

        // Rolling terrain, flattened under both arenas and around the water crossing.
        public static float Height(float x, float z)
        {
            // Base undulation: a sine/cosine swell of amplitude 3 plus Perlin noise scaled to
            // 0..6, offset by 2.
            float wave = 2f + Mathf.Sin(x * 0.022f) * Mathf.Cos(z * 0.028f) * 3f + Mathf.PerlinNoise(x * 0.016f + 41f, z * 0.016f + 17f) * 6f;
            // Zero within 30 m of (-3,-6) and rising smoothly to 1 by 54 m, so the area around the
            // yard stays at height 0.
            float worldEdge = Mathf.SmoothStep(0f, 1f, Mathf.Clamp01((new Vector2(x + 3f, z + 6f).magnitude - 30f) / 24f));
            // Zero inside the 42 × 74 box centred on (-60,-45), ramping to 1 over 10 m outside it.
            // At (-60,-45) both terms are negative, which clamps to 0, so the arena floor is flat
            // at height 0.
            float arenaA = Mathf.Clamp01(Mathf.Max(Mathf.Abs(x + 60f) - 21f, Mathf.Abs(z + 45f) - 37f) / 10f);
            // Same box falloff for the second arena: 70 × 96 around (65,-35), with a 12 m ramp.
            float arenaB = Mathf.Clamp01(Mathf.Max(Mathf.Abs(x - 65f) - 35f, Mathf.Abs(z + 35f) - 48f) / 12f);
            // Any of the three masks being 0 forces the height to 0, so the flat zones multiply
            // rather than add.
            float arenaFlat = wave * worldEdge * arenaA * arenaB;
            // Elliptical distance from the water crossing at (18,108), scaled by 16 in x and 12 in
            // z. It matches the 32 × 24 water disc in Scenery.
            float homeDistance = new Vector2((x - 18f) / 16f, (z - 108f) / 12f).magnitude;
            // Inside 0.65 of that ellipse the ground is held at exactly 2, and beyond 1.2 it is
            // the normal terrain. At (18,108) the distance is 0, so the height is 2 and the water
            // surface at 2.14 floats just above it.
            return Mathf.Lerp(2f, arenaFlat, Mathf.SmoothStep(0f, 1f, Mathf.Clamp01((homeDistance - 0.65f) / 0.55f)));
        }

        /// <summary>
        /// Creates a Standard-shader material with GPU instancing on. The optional texture is
        /// loaded from Resources under "Art/". Every call makes a new material, even with the same
        /// name.
        /// </summary>
        public Material Mat(string name, Color color, string tex = null, float gloss = 0.12f)
        {
            Material m = new Material(Shader.Find("Standard")) { name = name, color = color, enableInstancing = true };
            m.SetFloat("_Glossiness", gloss);
            if (tex != null) m.mainTexture = Resources.Load<Texture2D>("Art/" + tex);
            materials.Add(m);
            return m;
        }

        /// <summary>
        /// Builds a primitive whose position and scale are local to parent, because SetParent is
        /// called with worldPositionStays false. Non-solid shapes lose their collider.
        /// Object.Destroy is deferred until the end of the frame, so the collider still exists for
        /// the rest of the current frame.
        /// </summary>
        public static GameObject Shape(string name, PrimitiveType type, Vector3 p, Vector3 size, Material m, Transform parent = null, bool solid = false)
        {
            GameObject o = GameObject.CreatePrimitive(type);
            o.name = name; o.transform.SetParent(parent, false); o.transform.localPosition = p; o.transform.localScale = size;
            o.GetComponent<Renderer>().sharedMaterial = m;
            Collider c = o.GetComponent<Collider>();
            if (c && !solid) Object.Destroy(c);
            if (solid) o.layer = SolidLayer;
            return o;
        }

        /// <summary>
        /// Stretches a cylinder between two points given in parent space. Unity's cylinder
        /// primitive is 2 units tall and 1 unit wide, so a y scale of half the distance gives the
        /// full length, and radius*2 gives the diameter.
        /// </summary>
        public static GameObject Beam(string name, Vector3 a, Vector3 b, float radius, Material m, Transform parent = null)
        {
            GameObject o = Shape(name, PrimitiveType.Cylinder, (a + b) * .5f, new Vector3(radius * 2, Vector3.Distance(a, b) * .5f, radius * 2), m, parent);
            // Turns the cylinder's up axis along b - a so its ends land on a and b.
            o.transform.localRotation = Quaternion.FromToRotation(Vector3.up, b - a);
            return o;
        }

        /// <summary>
        /// Must run before MakeCourse, which parents gates under courseRoot created at the end.
        /// </summary>
        public void Build()
        {
            // A fixed seed makes every Random draw repeat on each build. Because Stable, Trees and
            // Scenery draw in sequence, reordering or inserting Random calls changes where all
            // later trees, rocks and lavender end up.
            Random.InitState(71426);
            wood = Mat("Dubové dřevo", new Color(.48f, .36f, .23f), "Wood", .12f);
            cream = Mat("Slonová kost", Catalog.Hex("#e4dfca")); dark = Mat("Střecha", Catalog.Hex("#334442"));
            sand = Mat("Jízdárenský písek", Catalog.Hex("#c6b38c"), "Grass");
            leaf = Mat("Zeleň", Catalog.Hex("#39472b")); stone = Mat("Kámen", Catalog.Hex("#818073"));
            metal = Mat("Kování", Catalog.Hex("#222b2b"), null, .45f);
            // Ground runs before the props, though the props position themselves from Height
            // directly rather than from the ground mesh.
            Ground(); Lighting(); Arenas(); Stable(); Trees(); Vegetation.Build(this); Scenery();
            courseRoot = new GameObject("Aktuální trať").transform; courseRoot.SetParent(transform);
        }

        /// <summary>
        /// Scene-wide render state: trilight ambient, squared-exponential fog, a procedural sky and
        /// one soft-shadowed directional sun registered as RenderSettings.sun.
        /// </summary>
        private void Lighting()
        {
            RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Trilight;
            RenderSettings.ambientSkyColor = new Color(.6f, .68f, .71f); RenderSettings.ambientEquatorColor = new Color(.40f, .44f, .38f); RenderSettings.ambientGroundColor = new Color(.23f, .25f, .20f);
            RenderSettings.fog = true; RenderSettings.fogMode = FogMode.ExponentialSquared; RenderSettings.fogDensity = .0037f; RenderSettings.fogColor = new Color(.65f, .73f, .73f);
            var sky = new Material(Shader.Find("Skybox/Procedural")); sky.SetColor("_SkyTint", new Color(.59f, .66f, .69f)); sky.SetFloat("_AtmosphereThickness", 1f); sky.SetFloat("_SunSize", .028f); sky.SetFloat("_Exposure", 1.05f); RenderSettings.skybox = sky;
            var sun = new GameObject("Odpolední slunce").AddComponent<Light>();
            sun.type = LightType.Directional; sun.color = new Color(1, .91f, .73f); sun.intensity = 1.15f; sun.transform.rotation = Quaternion.Euler(34, -38, 0);
            sun.shadows = LightShadows.Soft; sun.shadowStrength = .75f; sun.shadowBias = .04f;
            RenderSettings.sun = sun; QualitySettings.shadowDistance = 90; QualitySettings.shadowResolution = ShadowResolution.Medium; QualitySettings.antiAliasing = 2;
        }

        /// <summary>
        /// Builds two meshes: a 161 × 161 vertex height-field of the playable terrain, with a
        /// matching collider, and a ring of distant hills used only for looks.
        /// </summary>
        private void Ground()
        {
            // 161 vertices per side at 3.2 m spacing spans x and z from -256 to 256.
            Vector3[] vertices = new Vector3[161 * 161]; Vector2[] uv = new Vector2[vertices.Length]; Color[] colors = new Color[vertices.Length];
            // 160 × 160 cells, each split into two triangles of three indices.
            int[] triangles = new int[160 * 160 * 6]; int tri = 0;
            for (int z = 0; z < 161; z++) for (int x = 0; x < 161; x++)
            {
                // Each vertex gets its height from At, so the mesh matches Height exactly at the
                // grid points. The UV is in world metres times 0.18, so the texture tiles about
                // every 5.6 m.
                int i = z * 161 + x; float wx = x * 3.2f - 256f, wz = z * 3.2f - 256f; vertices[i] = At(wx, wz); uv[i] = new Vector2(wx, wz) * .18f;
                // Low-frequency Perlin noise blends each vertex colour between a lush and a drier
                // green.
                float dry = Mathf.PerlinNoise(wx * .04f + 17, wz * .04f + 9);
                colors[i] = Color.Lerp(new Color(.30f, .40f, .17f), new Color(.55f, .58f, .31f), dry);
                // Only vertices with a neighbour to the right and above start a cell, which avoids
                // indexing past the last row or column.
                if (x < 160 && z < 160) { triangles[tri++] = i; triangles[tri++] = i + 161; triangles[tri++] = i + 1; triangles[tri++] = i + 1; triangles[tri++] = i + 161; triangles[tri++] = i + 162; }
            }
            Mesh ground = new Mesh { name = "Zvlněná krajina", vertices = vertices, uv = uv, colors = colors, triangles = triangles }; ground.RecalculateNormals();
            var meadow = new GameObject("Louky"); meadow.transform.SetParent(transform); meadow.AddComponent<MeshFilter>().sharedMesh = ground;
            Material m = new Material(Resources.Load<Shader>("Meadow")) { mainTexture = Resources.Load<Texture2D>("Art/Meadow") };
            meadow.AddComponent<MeshRenderer>().sharedMaterial = m; meadow.AddComponent<MeshCollider>().sharedMesh = ground;
            // Distant silhouettes give the valley a wooded horizon.
            List<Vector3> backdrop = new List<Vector3>(); List<int> backdropTris = new List<int>();
            // Six rings from 225 m to 550 m radius in 65 m steps. seg runs to 128 inclusive, so
            // each ring has 129 vertices and the seam vertex is duplicated at a full turn.
            for (int ring = 0; ring < 6; ring++) for (int seg = 0; seg <= 128; seg++) {
                float a = seg * Mathf.PI * 2 / 128, rad = 225 + ring * 65;
                float px = Mathf.Sin(a) * rad, pz = Mathf.Cos(a) * rad;
                // Hill height is noise plus a five-lobe sine, faded in by SmoothStep over the
                // first three rings. Ring 0 would be flat anyway, and ring 1 gets about a quarter
                // of the height.
                float hill = (Mathf.PerlinNoise(px * .009f + 11, pz * .009f + 18) * 50 + Mathf.Sin(a * 5) * 8 + 15) * Mathf.SmoothStep(0, 1, ring / 3f);
                // The innermost ring is pushed to -2 so the backdrop starts below ground level.
                backdrop.Add(new Vector3(px, ring == 0 ? -2f : hill, pz));
                // 129 is the ring stride, so b + 129 is the same segment on the next ring out.
                if (ring < 5 && seg < 128) { int b = ring * 129 + seg; backdropTris.AddRange(new[] { b, b + 129, b + 1, b + 1, b + 129, b + 130 }); }
            }
            Mesh skyRidge = new Mesh(); skyRidge.SetVertices(backdrop); skyRidge.SetTriangles(backdropTris, 0); skyRidge.RecalculateNormals();
            var ridge = new GameObject("Vzdálené zalesněné hřebeny"); ridge.transform.SetParent(transform); ridge.AddComponent<MeshFilter>().sharedMesh = skyRidge;
            ridge.AddComponent<MeshRenderer>().sharedMaterial = Mat("Lesnatý obzor", new Color(.29f, .37f, .28f));
        }

        /// <summary>
        /// count is the number of spans: count + 1 posts are placed evenly from a to b, each on the
        /// terrain, with two rails between each neighbouring pair.
        /// </summary>
        private void Fence(Vector3 a, Vector3 b, int count, bool white = false)
        {
            Material m = white ? cream : wood;
            // One plank-height collider is much cheaper than hundreds of
            // tiny post + two rail boxes, while still blocking the horse.
            GameObject barrier = new GameObject("Fence collision") { layer = SolidLayer };
            barrier.transform.SetParent(transform);
            // The collider is centred 0.68 above the terrain at the midpoint, so its 1.36 height
            // reaches from that ground level up to the post tops.
            Vector3 middle = (a + b) * .5f; middle.y = Height(middle.x, middle.z) + .68f;
            barrier.transform.position = middle;
            barrier.transform.rotation = Quaternion.LookRotation(b - a);
            // The box's local z runs along the fence because of the LookRotation; 0.15 is added so
            // the ends cover the corner posts.
            barrier.AddComponent<BoxCollider>().size = new Vector3(.16f, 1.36f, Vector3.Distance(a, b) + .15f);
            for (int i = 0; i <= count; i++)
            {
                Vector3 p = Vector3.Lerp(a, b, i / (float)count); p.y = Height(p.x, p.z);
                // Posts are built without solid, so their own colliders are removed; only the
                // barrier box above blocks movement.
                Shape("Ohradník", PrimitiveType.Cube, p + Vector3.up * .65f, new Vector3(.13f, 1.3f, .13f), m, transform);
                if (i > 0)
                {
                    // Recomputes the previous post position so each rail follows the ground
                    // between two posts on slopes.
                    Vector3 prev = Vector3.Lerp(a, b, (i - 1) / (float)count); prev.y = Height(prev.x, prev.z);
                    Beam("Břevno", prev + Vector3.up * .55f, p + Vector3.up * .55f, .045f, m, transform);
                    Beam("Břevno", prev + Vector3.up * 1.08f, p + Vector3.up * 1.08f, .045f, m, transform);
                }
            }
        }

        /// <summary>
        /// Places both arenas where Height flattens the ground to 0, which is why their floors and
        /// fences can use a fixed y.
        /// </summary>
        private void Arenas()
        {
            // Open A jízdárna (36 × 68 m) and perimeter letters.
            Shape("Prostorná drezurní jízdárna 36 × 68", PrimitiveType.Cube, new Vector3(-60, .025f, -45), new Vector3(38, .05f, 70), sand, transform);
            // 12 spans over the 36 m short sides gives 3 m between posts; 23 spans over the 68 m
            // long sides gives about 2.96 m.
            Fence(new Vector3(-78, 0, -79), new Vector3(-42, 0, -79), 12, true); Fence(new Vector3(-78, 0, -11), new Vector3(-42, 0, -11), 12, true);
            Fence(new Vector3(-78, 0, -79), new Vector3(-78, 0, -11), 23, true); Fence(new Vector3(-42, 0, -79), new Vector3(-42, 0, -11), 23, true);
            string[] letters = { "A", "K", "E", "H", "C", "M", "B", "F" };
            Vector2[] pos = { new Vector2(-60, -81), new Vector2(-80, -70), new Vector2(-80, -45), new Vector2(-80, -20), new Vector2(-60, -9), new Vector2(-40, -20), new Vector2(-40, -45), new Vector2(-40, -70) };
            // letters[i] is placed at pos[i], so the two arrays must stay the same length and in
            // the same order. Each letter sits on a small block just outside the fence.
            for (int i = 0; i < pos.Length; i++) { Shape("Písmeno", PrimitiveType.Cube, At(pos[i].x, pos[i].y, .4f), new Vector3(.7f, .8f, .6f), cream, transform); Label(letters[i], At(pos[i].x, pos[i].y, .88f), .65f, Catalog.Hex("#293d35"), transform); }
            // Parkur arena.
            Shape("Prostorná parkurová jízdárna", PrimitiveType.Cube, new Vector3(65, .025f, -35), new Vector3(66, .05f, 92), sand, transform);
            // The fence outline is 64 × 90 m around (65,-35), inside the sand floor, with spans of
            // about 2.9 m on the short sides and 3 m on the long sides.
            Fence(new Vector3(33, 0, -80), new Vector3(97, 0, -80), 22, true); Fence(new Vector3(33, 0, 10), new Vector3(97, 0, 10), 22, true);
            Fence(new Vector3(33, 0, -80), new Vector3(33, 0, 10), 30, true); Fence(new Vector3(97, 0, -80), new Vector3(97, 0, 10), 30, true);
        }

        /// <summary>
        /// Builds the yard in the flat zone around the origin. Only the building body is solid; the
        /// roof, stall doors and decorations have no colliders.
        /// </summary>
        private void Stable()
        {
            Shape("Dvůr", PrimitiveType.Cube, new Vector3(0, .025f, -9), new Vector3(34, .08f, 27), Mat("Dlažba", new Color(.48f, .47f, .40f), "Grass"), transform);
            Material plaster = Mat("Vápenná omítka", Catalog.Hex("#c5bca5"));
            Shape("Stáj", PrimitiveType.Cube, new Vector3(0, 2, -23), new Vector3(25, 4, 8), plaster, transform, true);
            // The roof slab is tipped 8° about x to give a single-pitch slope.
            Shape("Střecha", PrimitiveType.Cube, new Vector3(0, 4.4f, -23), new Vector3(27, .24f, 10), dark, transform).transform.rotation = Quaternion.Euler(8, 0, 0);
            for (int i = 0; i < 5; i++)
            {
                // Five stalls 4.5 m apart, from x = -9 to 9.
                float x = -9 + i * 4.5f;
                Shape("Box", PrimitiveType.Cube, new Vector3(x, 1.22f, -18.93f), new Vector3(3.4f, 2.44f, .14f), wood, transform, false);
                Shape("Okénko", PrimitiveType.Cube, new Vector3(x, 2.8f, -18.82f), new Vector3(2.0f, .65f, .12f), metal, transform);
                // Six bars 0.36 m apart span the 2 m window from x - 0.9 to x + 0.9.
                for (int r = 0; r < 6; r++) Shape("Mříž", PrimitiveType.Cube, new Vector3(x - .9f + r * .36f, 2.8f, -18.70f), new Vector3(.035f, .66f, .04f), cream, transform);
                Beam("Křížová výztuha", new Vector3(x - 1.5f, .3f, -18.81f), new Vector3(x + 1.5f, 2.1f, -18.81f), .045f, cream, transform);
            }
            // The label is turned half a turn to face the yard side, toward +z, and sits slightly
            // in front of the sign board.
            Shape("Cedule", PrimitiveType.Cube, new Vector3(0, 3.6f, -18.6f), new Vector3(6, .65f, .12f), dark, transform); Label("STATEK ZALNOVAN", new Vector3(0, 3.6f, -18.48f), .31f, Color.white, transform, 180);
            // The loop runs only for x = -15 and x = 15, one planter on each side. Each lavender
            // sprig gets its own material with a random tint between two purples.
            for (int x = -15; x <= 15; x += 30) { Shape("Květináč", PrimitiveType.Cylinder, new Vector3(x, .3f, -17), new Vector3(.75f, .6f, .75f), Mat("Terakota", Catalog.Hex("#86634e")), transform); for (int i = 0; i < 9; i++) Shape("Levandule", PrimitiveType.Sphere, new Vector3(x + Random.Range(-.3f, .3f), .8f + Random.value * .25f, -17 + Random.Range(-.25f, .25f)), new Vector3(.17f, .42f, .17f), Mat("Levandule" + i, Color.Lerp(Catalog.Hex("#5a617f"), Catalog.Hex("#877c96"), Random.value)), transform); }
            Shape("Balík sena", PrimitiveType.Cylinder, new Vector3(-13, .7f, -11), new Vector3(1.5f, 1, 1.5f), Mat("Seno", Catalog.Hex("#aa9559")), transform).transform.rotation = Quaternion.Euler(0, 0, 90);
            // Paddock fences use the default wood material, with 6 spans each.
            Fence(new Vector3(-22, 0, -12), new Vector3(-22, 0, 6), 6); Fence(new Vector3(15, 0, -12), new Vector3(15, 0, 5), 6);
        }

        /// <summary>
        /// Creates a text object at a local position with an optional yaw. The large font size
        /// combined with a 0.35 character size factor keeps glyphs sharp while keeping world size
        /// proportional to size.
        /// </summary>
        public static TextMesh Label(string text, Vector3 pos, float size, Color color, Transform parent, float yaw = 0)
        {
            GameObject o = new GameObject(text); o.transform.SetParent(parent, false); o.transform.localPosition = pos; o.transform.localRotation = Quaternion.Euler(0, yaw, 0);
            var t = o.AddComponent<TextMesh>(); t.text = text; t.characterSize = size * .35f; t.fontSize = 56; t.anchor = TextAnchor.MiddleCenter; t.color = color; return t;
        }

        /// <summary>
        /// Bakes each part's mesh into one mesh using its localToWorldMatrix, then destroys the
        /// part. The parts are built unparented at the origin, so the result stays in tree-local
        /// space.
        /// </summary>
        private Mesh Merge(List<GameObject> parts)
        {
            List<CombineInstance> combine = new List<CombineInstance>();
            foreach (var p in parts) { combine.Add(new CombineInstance { mesh = p.GetComponent<MeshFilter>().sharedMesh, transform = p.transform.localToWorldMatrix }); Object.Destroy(p); }
            Mesh m = new Mesh(); m.CombineMeshes(combine.ToArray()); return m;
        }

        /// <summary>
        /// Builds a single oak from primitives, merges it into two meshes, then scatters up to 220
        /// lightweight copies that reuse those meshes.
        /// </summary>
        private void Trees()
        {
            bark = Mat("Kůra", Catalog.Hex("#5e4c38"), "Wood"); foliage = Mat("Listoví", Catalog.Hex("#4d602f"));
            List<GameObject> trunk = new List<GameObject>(), crown = new List<GameObject>();
            // The trunk runs from the origin to 5 m up, leaning 0.15 m in x.
            trunk.Add(Beam("Kmen", Vector3.zero, new Vector3(.15f, 5f, 0), .23f, bark));
            for (int arm = 0; arm < 8; arm++)
            {
                // Arms are 2.4 rad apart, so the eight tips spread unevenly around the trunk
                // without lining up. Each tip is 2.2 m out and 4.7–6.7 m high.
                float a = arm * 2.4f; Vector3 tip = new Vector3(Mathf.Sin(a) * 2.2f, 4.7f + Random.value * 2f, Mathf.Cos(a) * 2.2f);
                trunk.Add(Beam("Větev", new Vector3(0, 2.6f + arm * .22f, 0), tip, .075f, bark));
                // The sphere mesh is instantiated first, so the vertex noise below changes only
                // this crown and not Unity's shared sphere.
                GameObject c = Shape("Koruna", PrimitiveType.Sphere, tip, new Vector3(3.6f, 2.7f, 3.2f), foliage); var mesh = Object.Instantiate(c.GetComponent<MeshFilter>().sharedMesh); Vector3[] vs = mesh.vertices;
                // Scales each vertex by 0.85 to 1.2 from Perlin noise, making the crowns lumpy;
                // normals are recomputed afterwards.
                for (int i = 0; i < vs.Length; i++) vs[i] *= .85f + Mathf.PerlinNoise(vs[i].x * 12 + 3, vs[i].y * 12 + 3) * .35f; mesh.vertices = vs; mesh.RecalculateNormals(); c.GetComponent<MeshFilter>().sharedMesh = mesh; crown.Add(c);
            }
            trunkMesh = Merge(trunk); crownMesh = Merge(crown);
            for (int i = 0; i < 220; i++)
            {
                // Candidates are rejected rather than retried, so fewer than 220 trees are placed.
                float x = Random.Range(-210, 210), z = Random.Range(-140, 220);
                // Skips the rectangle holding both arenas and the yard, and anything within 9 m of
                // the cross-country route.
                if (z < 57 && x > -83 && x < 85) continue; if (DistanceToCross(new Vector2(x, z)) < 9) continue;
                // Random scale from 0.65 to 1.6 and a random yaw make copies of the one mesh look
                // different.
                GameObject root = new GameObject("Dub"); root.transform.SetParent(transform); root.transform.position = At(x, z); root.transform.localScale = Vector3.one * Random.Range(.65f, 1.6f); root.transform.rotation = Quaternion.Euler(0, Random.Range(0, 360), 0);
                foreach (bool leafy in new[] { false, true })
                {
                    GameObject part = new GameObject(leafy ? "Koruna" : "Kmen"); part.transform.SetParent(root.transform, false);
                    part.AddComponent<MeshFilter>().sharedMesh = leafy ? crownMesh : trunkMesh; part.AddComponent<MeshRenderer>().sharedMaterial = leafy ? foliage : bark;
                }
            }
        }

        /// <summary>
        /// Shortest distance from p to the route polyline. Each segment projects p with a clamped
        /// parameter, so points beyond an end measure to that endpoint. Because the path is closed,
        /// the last segment runs back to the start.
        /// </summary>
        public float DistanceToCross(Vector2 p)
        {
            float best = 999; for (int i = 0; i < CrossPath.Length - 1; i++)
            {
                Vector2 a = CrossPath[i], b = CrossPath[i + 1], segment = a + (b - a) * Mathf.Clamp01(Vector2.Dot(p - a, b - a) / (b - a).sqrMagnitude);
                best = Mathf.Min(best, Vector2.Distance(p, segment));
            }
            return best;
        }

        private void Scenery()
        {
            // Creates the water disc, rocks and worn path strips outside the arena area.
            Material water = Mat("Voda", new Color(.26f, .44f, .46f), null, .88f);
            // The cylinder's 32 × 24 footprint is the ellipse that Height holds at 2. The disc is
            // placed at 2.14, just above that ground.
            Shape("Vodní průjezd", PrimitiveType.Cylinder, new Vector3(18, 2.14f, 108), new Vector3(32, .05f, 24), water, transform);
            // Rocks are kept 7 m from the route, a smaller margin than the trees' 9 m, and get
            // random sizes and full random rotations.
            for (int i = 0; i < 75; i++) { float x = Random.Range(-180, 180), z = Random.Range(55, 190); if (DistanceToCross(new Vector2(x, z)) < 7) continue; Shape("Kámen", PrimitiveType.Sphere, At(x, z, .15f), new Vector3(Random.Range(.6f, 2.3f), Random.Range(.4f, 1.4f), Random.Range(.7f, 2f)), stone, transform).transform.rotation = Random.rotation; }
            // Worn path strip along each segment of the cross-country route.
            Material worn = Mat("Vyjetá stopa", new Color(.54f, .51f, .32f), "Grass");
            for (int i = 0; i < CrossPath.Length - 1; i++)
            {
                // About one cross-section every 2 m; n is rounded up so no step exceeds 2 m.
                Vector2 a = CrossPath[i], b = CrossPath[i + 1]; int n = Mathf.CeilToInt(Vector2.Distance(a, b) / 2);
                List<Vector3> v = new List<Vector3>(); List<Vector2> t = new List<Vector2>(); List<int> tri = new List<int>();
                // Perpendicular to the segment, 2.2 m long, giving a 4.4 m wide strip. Both edges
                // are sampled from Height so the strip drapes over the terrain.
                Vector2 side = new Vector2(-(b - a).y, (b - a).x).normalized * 2.2f;
                // Each step adds a left and right vertex, so step s owns indices 2s and 2s + 1. V
                // advances by 0.5 per step, so the texture repeats about every 4 m along the path.
                for (int s = 0; s <= n; s++) { var p = Vector2.Lerp(a, b, s / (float)n); v.Add(At(p.x + side.x, p.y + side.y, .025f)); v.Add(At(p.x - side.x, p.y - side.y, .025f)); t.Add(new Vector2(0, s * .5f)); t.Add(new Vector2(1, s * .5f)); if (s < n) { int q = s * 2; tri.AddRange(new[] { q, q + 2, q + 1, q + 1, q + 2, q + 3 }); } }
                Mesh m = new Mesh(); m.SetVertices(v); m.SetUVs(0, t); m.SetTriangles(tri, 0); m.RecalculateNormals();
                var path = new GameObject("Travnatá cesta"); path.transform.SetParent(transform); path.AddComponent<MeshFilter>().sharedMesh = m;
                path.AddComponent<MeshRenderer>().sharedMaterial = worn;
            }
        }

        /// <summary>
        /// Discipline 0 starts in the flat dressage arena and 2 in the jumping arena, both at a
        /// fixed y. Discipline 1 starts on the terrain beside the first route point. Any other
        /// value is treated like 2.
        /// </summary>
        public Vector3 StartPoint(int discipline)
        {
            switch (discipline) { case 0: return new Vector3(-60, .08f, -73); case 1: return At(0, 49, 0); default: return new Vector3(48, .08f, -64); }
        }

        /// <summary>
        /// Destroys the previous course, then places one gate per position. Each gate faces the
        /// direction from the previous gate, or from the start for the first. After the loop, gate
        /// 0 is highlighted.
        /// </summary>
        public void MakeCourse(int discipline, int tier)
        {
            // Destroy is deferred, so old gate objects linger until the end of the frame, but the
            // list is emptied immediately.
            foreach (Transform child in courseRoot) Object.Destroy(child.gameObject); gates.Clear();
            Vector2[] positions;
            // Dressage has six markers; the gait and label arrays below also have six entries,
            // indexed by the same i.
            if (discipline == 0) positions = new[] { new Vector2(-60, -60), new Vector2(-60, -21), new Vector2(-72, -21), new Vector2(-48, -67), new Vector2(-48, -19), new Vector2(-60, -42) };
            else if (discipline == 1) positions = new[] { CrossPath[1], CrossPath[2], CrossPath[3], CrossPath[4], CrossPath[5], CrossPath[6], CrossPath[7] };
            else positions = new[] { new Vector2(48, -42), new Vector2(48, -9), new Vector2(78, -5), new Vector2(80, -38), new Vector2(70, -66), new Vector2(48, -66) };
            Vector3 previous = StartPoint(discipline);
            for (int i = 0; i < positions.Length; i++)
            {
                // The facing direction ignores height change. If two points coincide, Normalize
                // yields zero and the gate faces +z instead.
                Vector3 p = At(positions[i].x, positions[i].y, .07f), d = p - previous; d.y = 0; d.Normalize(); if (d.sqrMagnitude < .1f) d = Vector3.forward;
                // Height grows 0.17 per tier, for example 0.65 + 2 * 0.17 = 0.99 at tier 2. The
                // last point of a jumping course is a plain finish, and the last dressage marker
                // is the halt.
                CourseGate g = new CourseGate { position = p, forward = d, width = discipline == 2 ? 8 : 6, height = .65f + tier * .17f, jump = discipline != 0 && i < positions.Length - 1, halt = discipline == 0 && i == positions.Length - 1 };
                g.gait = discipline == 0 ? new[] { "Krok", "Klus", "Krok", "Klus", "Cval", "Stůj" }[i] : "Cval";
                g.label = discipline == 1 ? new[] { "Kmen", "Vodní průjezd", "Proutěná překážka", "Dvojice kmenů", "Přírodní lavice", "Dřevěná stříška", "Cíl" }[i] : discipline == 0 ? new[] { "Vjezd v kroku", "Pracovní klus", "Roh v kroku", "Změna směru", "Pracovní cval", "Zastavení a pozdrav" }[i] : "Překážka " + (i + 1);
                g.root = new GameObject(g.label); g.root.transform.SetParent(courseRoot); g.root.transform.position = p; g.root.transform.rotation = Quaternion.LookRotation(d);
                // The second cross-country gate is the water crossing at (18,108), so it is ridden
                // through, not jumped.
                if (discipline == 1 && i == 1) g.jump = false;
                if (g.jump) BuildJump(g, discipline == 1, i);
                // Each gate gets a 48-point looped ring drawn in gate-local space, with a radius
                // of 3.2 for dressage and 2.2 otherwise.
                var line = new GameObject("Vodicí kruh").AddComponent<LineRenderer>(); line.transform.SetParent(g.root.transform, false); line.useWorldSpace = false; line.loop = true; line.positionCount = 48; line.widthMultiplier = .065f; line.sharedMaterial = new Material(Shader.Find("Sprites/Default")); float ringRadius = discipline == 0 ? 3.2f : 2.2f;
                for (int seg = 0; seg < 48; seg++) { float a = seg * Mathf.PI * 2 / 48; line.SetPosition(seg, new Vector3(Mathf.Sin(a) * ringRadius, .08f, Mathf.Cos(a) * ringRadius)); }
                // The number floats 1.1 m above a jump's top, or 1.3 m up for flat markers.
                g.ring = line; Label((i + 1).ToString(), new Vector3(0, g.jump ? g.height + 1.1f : 1.3f, 0), .52f, new Color(1, .84f, .45f), g.root.transform, 180).gameObject.AddComponent<FaceCamera>();
                gates.Add(g); previous = p;
            }
            Highlight(0);
        }

        /// <summary>
        /// Builds the fences of a jump under the gate root, sized from its width and height.
        /// natural selects cross-country styling, and index picks which natural jumps get a filler.
        /// </summary>
        private void BuildJump(CourseGate g, bool natural, int index)
        {
            Transform root = g.root.transform;
            // side takes only -1 and 1, putting a standard at each end of the width. The left flag
            // is cream and the right one red.
            for (int side = -1; side <= 1; side += 2)
            {
                float x = side * g.width * .5f;
                Shape("Stojan", PrimitiveType.Cube, new Vector3(x, .7f, 0), new Vector3(natural ? .14f : .27f, 1.4f, .2f), natural ? wood : cream, root);
                Shape("Vlajka", PrimitiveType.Cube, new Vector3(x, 1.5f, 0), new Vector3(.32f, .25f, .035f), side < 0 ? cream : Mat("Červená vlajka", Catalog.Hex("#923e35")), root);
                if (!natural) Shape("Patka", PrimitiveType.Cube, new Vector3(x, .08f, 0), new Vector3(.8f, .16f, 1), cream, root);
            }
            if (natural)
            {
                Beam("Kmen", new Vector3(-g.width * .5f, g.height - .13f, 0), new Vector3(g.width * .5f, g.height - .13f, 0), .22f, wood, root);
                // Course positions 2, 4 and 5 get a solid filler below the log; the leaf material
                // is used only for position 2.
                if (index == 2 || index == 4 || index == 5) Shape("Výplň", PrimitiveType.Cube, new Vector3(0, g.height * .42f, 0), new Vector3(g.width, g.height * .82f, .6f), index == 2 ? leaf : wood, root);
            }
            else for (int i = 0; i < 3; i++) { float h = g.height - i * .23f; if (h < .15f) break; for (int r = 0; r < 8; r++) { float x0 = -g.width * .5f + r * g.width / 8, x1 = x0 + g.width / 8; Beam("Barevná bariéra", new Vector3(x0, h, 0), new Vector3(x1, h, 0), .055f, (r + i) % 2 == 0 ? cream : BarrierMaterial(index), root); } }
        }

        /// <summary>
        /// Even and odd gate indices get different rail colours; each call creates a fresh
        /// material.
        /// </summary>
        Material BarrierMaterial(int i) { return Mat("Bariéra" + i, i % 2 == 0 ? Catalog.Hex("#31566a") : Catalog.Hex("#735143")); }

        /// <summary>
        /// Colours the current gate's ring gold, earlier rings a faint green and later ones a faint
        /// cream. An index past the end therefore shows every gate as passed.
        /// </summary>
        public void Highlight(int index)
        {
            for (int i = 0; i < gates.Count; i++) { Color c = i == index ? new Color(1, .79f, .36f) : (i < index ? new Color(.38f, .67f, .49f, .25f) : new Color(.95f, .93f, .81f, .20f)); gates[i].ring.startColor = c; gates[i].ring.endColor = c; }
        }
    }
}
