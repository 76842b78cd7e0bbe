/*
 * A single MonoBehaviour runs the whole game. Awake builds the world, the horse and the camera.
 * Each frame then advances the ride clock, drains the horse's stats, checks the current course
 * gate or stable grooming, and autosaves the profile. A course runs StartLesson, then CheckGate
 * and CompleteGate for each gate, then FinishPhase and NextPhase; StartEvent chains the three
 * disciplines in order and sums their penalties. Navigate switches pages and resets pause, time
 * scale and horse placement, and OnGUI draws every page on a fixed 1600x900 virtual canvas scaled
 * to the screen. A --verify command-line flag runs a coroutine that drives the game, checks
 * results, writes images and quits.
 */
using System;
using UnityEngine;

namespace Zalnovan
{
    public class HorseGame : MonoBehaviour
    {
        /// <summary>
        /// Static handle assigned in Awake; holds whichever instance woke last.
        /// </summary>
        public static HorseGame Instance;
        public RiderProfile profile;
        public Countryside world;
        public HorseActor horse;
        public Page page = Page.Home;
        public Camera cameraRig;
        /// <summary>
        /// discipline indexes the three disciplines in the order the result text lists them (0
        /// dressage with gait checkpoints, 1 cross, 2 show jumping). gateIndex is the next entry of
        /// world.gates to reach, and eventTier is the rank of the running competition.
        /// </summary>
        public int discipline, lessonTier, gateIndex, eventTier;
        public bool competition, paused;
        /// <summary>
        /// elapsed is the ride time in seconds for the current phase. penalties add up within one
        /// phase and eventPenalties across a competition. haltTime counts continuous stillness at a
        /// halt gate, and feedbackUntil is the unscaled-time deadline of the current toast.
        /// </summary>
        public float elapsed, penalties, eventPenalties, haltTime, feedbackUntil;
        public float accuracy = 100f;
        public string feedback = "";
        public string resultTitle = "", resultBody = "";
        /// <summary>
        /// One slot per discipline, written by FinishPhase during a competition and cleared by
        /// StartEvent.
        /// </summary>
        public readonly float[] phasePenalties = new float[3];
        public int careTool;
        public float careProgress;
        /// <summary>
        /// Per-hoof grooming progress from 0 to 1. hoovesDone marks which hooves have reached 1,
        /// and Navigate clears both arrays when the player enters the stable from another page.
        /// </summary>
        private float[] hoofCare = new float[4];
        public bool[] hoovesDone = new bool[4];
        public bool screenshotMode;
        public int selectedModel = 1;
        /// <summary>
        /// orbit is extra camera yaw in degrees from right-drag. zoom scales the riding camera
        /// offset and stays within 0.65 to 1.5. lastSave is the unscaled time of the last autosave.
        /// </summary>
        private float orbit, lastSave, zoom = 1f;
        private float brushTime, ambientClock;
        private Vector3 cameraVelocity;
        private bool initialized;
        private AudioSource ambience;
        // UI resources
        private Font displayFont, bodyFont;
        private Texture2D round, gradient, disc;
        private readonly Color ink = new Color(0.91f, 0.9f, 0.83f), muted = new Color(0.65f, 0.7f, 0.64f), gold = new Color(0.83f, 0.69f, 0.4f), sage = new Color(0.37f, 0.49f, 0.39f), panel = new Color(0.065f, 0.1f, 0.085f, 0.92f);
        /// <summary>
        /// Target phase time in seconds. Discipline 0 is fixed at 115, discipline 1 is 75 minus 3
        /// per tier (tier 3 gives 66), and discipline 2 is 52 minus 2 per tier (tier 3 gives 46).
        /// FinishPhase charges only the time beyond this.
        /// </summary>
        public float IdealTime => discipline == 0 ? 115 : discipline == 1 ? 75 - lessonTier * 3 : 52 - lessonTier * 2;
        public bool Riding => page == Page.Riding;

        /// <summary>
        /// Everything is built in code here, and initialized is set last. Update and OnGUI check
        /// it, so they never touch the world, the horse or the camera before these exist.
        /// </summary>
        void Awake() {
            Instance = this;
            Application.targetFrameRate = 60;
            profile = RiderProfile.Load();
            var sceneRoot = new GameObject("Statek a krajina"); world = sceneRoot.AddComponent<Countryside>(); world.Build();
            // The yard spot (2, 0, -5) facing 22 degrees is the same resting pose that Navigate
            // restores for every non-riding page.
            var horseObject = new GameObject("Můj kůň"); horse = horseObject.AddComponent<HorseActor>(); horse.Initialize(profile, world); horse.Teleport(new Vector3(2f, 0f, -5f), 22f);
            var cam = new GameObject("Main Camera"); cam.tag = "MainCamera"; cameraRig = cam.AddComponent<Camera>(); cam.AddComponent<AudioListener>();
            // The camera background matches the fog color, so the far clip at 440 blends into the
            // fog instead of showing a hard edge.
            cameraRig.fieldOfView = 45; cameraRig.nearClipPlane = 0.15f; cameraRig.farClipPlane = 440; cameraRig.allowHDR = false; cameraRig.backgroundColor = RenderSettings.fogColor;
            cameraRig.transform.position = horse.transform.position + new Vector3(5, 2.6f, 5); cameraRig.transform.LookAt(horse.transform.position + Vector3.up * 1.1f);
            SetQuality(); CreateAmbience(); initialized = true;
            // The --verify flag starts the automated check coroutine alongside normal play.
            if (Array.IndexOf(Environment.GetCommandLineArgs(), "--verify") >= 0) StartCoroutine(VerifyPlayer());
        }
        void Update() {
            if (!initialized) return;
            if (Input.GetKeyDown(KeyCode.F11)) screenshotMode = !screenshotMode;
            // While riding, Escape toggles pause by setting Time.timeScale to 0 and cutting horse
            // controls, and every deltaTime-based drain below stops with it. On any other page
            // except Home, Escape navigates Home.
            if (Input.GetKeyDown(KeyCode.Escape)) { if (Riding) { paused = !paused; horse.controls = !paused; Time.timeScale = paused ? 0 : 1; } else if (page != Page.Home) Navigate(Page.Home); }
            if (Input.GetKeyDown(KeyCode.F12)) ScreenCapture.CaptureScreenshot(System.IO.Path.Combine(Application.persistentDataPath, "zalnovan-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".png"));
            // Right-drag orbit is read on every page; LateUpdate adds it to the camera yaw in both
            // camera modes.
            if (Input.GetMouseButton(1)) orbit += Input.GetAxis("Mouse X") * 3.1f;
            if (Riding && !paused) {
                elapsed += Time.deltaTime;
                // Stats drain in proportion to horse speed. At speed 10 for 60 seconds, energy
                // falls 10 × 60 × 0.008 = 4.8 points. Discipline 1 soils the coat at 0.035 per
                // speed-second, nearly three times the 0.012 used elsewhere.
                profile.energy = Mathf.Max(0, profile.energy - Time.deltaTime * horse.speed * 0.008f);
                profile.cleanliness = Mathf.Max(0, profile.cleanliness - Time.deltaTime * horse.speed * (discipline == 1 ? 0.035f : 0.012f));
                profile.hooves = Mathf.Max(0, profile.hooves - Time.deltaTime * horse.speed * 0.008f);
                if (Input.GetKeyDown(KeyCode.R)) ResetToGate();
                CheckGate();
            } else if (page == Page.Stable) CareUpdate();
            // Autosave uses unscaled time, so it still fires every 25 seconds while Time.timeScale
            // is 0.
            if (Time.unscaledTime - lastSave > 25) { profile.Save(); lastSave = Time.unscaledTime; }
            ambience.volume = profile.volume * 0.19f;
        }
        /// <summary>
        /// Runs after the horse has moved this frame. All smoothing uses unscaled delta time, so
        /// the camera keeps settling while the game is paused.
        /// </summary>
        void LateUpdate() {
            if (!horse || !cameraRig) return;
            Vector3 look = horse.transform.position + Vector3.up * (Riding ? 1.65f : 1.2f);
            Vector3 offset;
            // Riding uses a chase camera behind the horse's yaw, and the scroll wheel changes
            // zoom. Other pages use a fixed angle per page, and the look point shifts toward the
            // camera's left so the horse sits right of centre, clear of the left-side UI.
            if (Riding) { zoom = Mathf.Clamp(zoom - Input.mouseScrollDelta.y * 0.08f, 0.65f, 1.5f); offset = Quaternion.Euler(0, horse.yaw + orbit, 0) * new Vector3(0, 2.2f, -6.4f) * zoom; }
            else { float angle = page == Page.Rider ? 35 : page == Page.Stable ? 68 : 50; offset = Quaternion.Euler(0, angle + orbit, 0) * new Vector3(4.1f, 1.3f, 4.5f); look -= cameraRig.transform.right * (page == Page.Home ? 1.1f : 0.8f); }
            Vector3 desired = horse.transform.position + Vector3.up + offset;
            // Keeps the camera at least 1.3 m above the terrain directly under it, so hills never
            // swallow the view.
            desired.y = Mathf.Max(desired.y, Countryside.Height(desired.x, desired.z) + 1.3f);
            cameraRig.transform.position = Vector3.SmoothDamp(cameraRig.transform.position, desired, ref cameraVelocity, Riding ? 0.18f : 0.45f, Mathf.Infinity, Time.unscaledDeltaTime);
            // An exponential slerp factor of 1 - e^(-6·dt) makes turning independent of frame
            // rate; at 60 fps that is about 0.095 of the remaining angle per frame.
            var target = Quaternion.LookRotation(look - cameraRig.transform.position); cameraRig.transform.rotation = Quaternion.Slerp(cameraRig.transform.rotation, target, 1 - Mathf.Exp(-Time.unscaledDeltaTime * 6));
        }

        /// <summary>
        /// Leaving a ride for any page except Results cancels the competition and disables
        /// controls. Entering the stable from another page clears hoof progress. Pages other than
        /// Riding and Results put the horse back in the yard, mounted only on the Rider page. Pause
        /// and time scale are reset, and the profile is saved on every call.
        /// </summary>
        public void Navigate(Page next) { if (Riding && next != Page.Results) { competition = false; horse.controls = false; } paused = false; Time.timeScale = 1; if (next == Page.Stable && page != next) { Array.Clear(hoofCare, 0, hoofCare.Length); Array.Clear(hoovesDone, 0, hoovesDone.Length); } page = next; orbit = 0; if (next != Page.Riding && next != Page.Results) { horse.Teleport(new Vector3(2, 0, -5), 22); horse.SetMounted(next == Page.Rider); } profile.Save(); }

        /// <summary>
        /// Resets all phase state, builds the course for the discipline and tier (clamped 0 to 3),
        /// and places the horse at the start. A call with isEvent false ends any competition.
        /// StartEvent, NextPhase and the pause menu's retry pass true during an event, so the
        /// running totals survive.
        /// </summary>
        public void StartLesson(int d, int tier = 0, bool isEvent = false) {
            if (!isEvent) competition = false;
            discipline = d; lessonTier = Mathf.Clamp(tier, 0, 3); gateIndex = 0; elapsed = penalties = haltTime = 0; accuracy = 100; paused = false; Time.timeScale = 1;
            world.MakeCourse(discipline, lessonTier);
            horse.Teleport(world.StartPoint(discipline), 0);
            horse.SetMounted(true); horse.controls = true; page = Page.Riding; orbit = 0; zoom = 1;
            Toast(discipline == 0 ? "Jeď ke kruhu. Požadovaný chod najdeš nahoře." : "Sleduj očíslované překážky. Načasuj odraz mezerníkem.", 7f);
        }
        /// <summary>
        /// Refuses with a toast unless the profile meets the rank's requirement. Otherwise it
        /// clears the event totals and starts discipline 0 with the rank as tier; NextPhase then
        /// chains disciplines 1 and 2.
        /// </summary>
        public void StartEvent(int rank) { if (!profile.CanEnter(rank)) { Toast("Nejdřív natrénuj všechny tři disciplíny.", 3.5f); return; } eventTier = rank; competition = true; eventPenalties = 0; Array.Clear(phasePenalties, 0, phasePenalties.Length); StartLesson(0, rank, true); }
        /// <summary>
        /// Only the current gate is tested each riding frame; later gates are ignored until this
        /// one completes.
        /// </summary>
        private void CheckGate() {
            if (gateIndex >= world.gates.Count) return;
            CourseGate gate = world.gates[gateIndex];
            // Compares horizontal offset only, so terrain height never affects the distance.
            Vector3 delta = horse.transform.position - gate.position; delta.y = 0;
            float distance = delta.magnitude;
            // Dressage gates are proximity checks with no direction. Inside 4.2 m a halt gate
            // waits for stillness. Any other gate is judged once distance drops under 3.2 m and
            // costs 6 if horse.Gait differs from the requested gait.
            if (discipline == 0) {
                if (distance < 4.2f) {
                    if (gate.halt) {
                        // Any speed of 0.3 or more resets the hold, so the 1.5 seconds must be
                        // continuous.
                        if (horse.speed < 0.3f) haltTime += Time.deltaTime; else haltTime = 0;
                        if (haltTime >= 1.5f) { Toast("Krásné zastavení a pozdrav.", 3.5f); CompleteGate(0); }
                        // A halt gate returns here and never falls through to the gait check
                        // below.
                        return;
                    }
                    float cost = horse.Gait == gate.gait ? 0 : 6f;
                    if (distance < 3.2f) { Toast(cost == 0 ? "Přesný přechod · výborně!" : "Přechod dokončen. Příště zkus " + gate.gait.ToLower() + ".", 3.5f); CompleteGate(cost); }
                }
            } else {
                // Obstacle gates are a plane crossing. The signed distance along gate.forward must
                // be negative at the last position and zero or positive now, so only passing
                // through in the forward direction counts.
                Vector3 previous = horse.lastPosition - gate.position, now = horse.transform.position - gate.position;
                float previousDistance = Vector3.Dot(previous, gate.forward), nowDistance = Vector3.Dot(now, gate.forward);
                // Lateral window: the offset projected on the gate's sideways axis must be under
                // half the width plus 0.2 m. With the default width of 5 that is 2.7 m either side
                // of centre.
                if (previousDistance < 0 && nowDistance >= 0 && Mathf.Abs(Vector3.Dot(delta, Vector3.Cross(Vector3.up, gate.forward))) < gate.width * 0.5f + 0.2f) {
                    // A jump gate counts as clean if jumpHeight exceeds height minus 0.15; with
                    // the default height of 0.7 the horse needs more than 0.55. Gates with jump
                    // false are always clean.
                    bool clean = !gate.jump || horse.jumpHeight > gate.height - 0.15f;
                    float cost = clean ? 0 : (discipline == 1 ? 20f : 4f);
                    Toast(clean ? (gate.jump ? "Čistý skok!" : "Průjezd v pořádku.") : (discipline == 1 ? "Kontakt s překážkou · +20 trestných bodů" : "Shozená bariéra · +4 trestné body"), 3.5f);
                    // As visible feedback, tilts every child named as a coloured bar by 12 degrees
                    // around its local z axis.
                    if (!clean && gate.jump) {
                        Transform root = gate.root.transform;
                        for (int i = 0; i < root.childCount; i++) { Transform bar = root.GetChild(i); if (bar.name == "Barevná bariéra") bar.localRotation *= Quaternion.Euler(0, 0, 12); }
                    }
                    CompleteGate(cost);
                }
            }
        }
        /// <summary>
        /// Accuracy falls 2.2 points per penalty, floored at 0, so 20 penalties leave 56.
        /// world.Highlight receives the new index, and stepping past the last gate ends the phase.
        /// The automated check also calls this directly to skip gates.
        /// </summary>
        public void CompleteGate(float cost) { penalties += cost; accuracy = Mathf.Max(0, 100 - penalties * 2.2f); gateIndex++; haltTime = 0; world.Highlight(gateIndex); if (gateIndex >= world.gates.Count) FinishPhase(); }
        /// <summary>
        /// Places the horse 9 m before the current gate at ground height, facing along the gate's
        /// forward, and charges a re-approach penalty of 2, 20 or 4 by discipline. gateIndex does
        /// not change.
        /// </summary>
        public void ResetToGate() { if (gateIndex >= world.gates.Count) return; var gate = world.gates[gateIndex]; Vector3 start = gate.position - gate.forward * 9; start.y = Countryside.Height(start.x, start.z); horse.Teleport(start, Quaternion.LookRotation(gate.forward).eulerAngles.y); penalties += discipline == 0 ? 2 : discipline == 1 ? 20 : 4; Toast("Nový nájezd · přičteny trestné body.", 3.5f); }

        /// <summary>
        /// Phase cost is penalties plus time over IdealTime, at 0.1 per second for discipline 0 and
        /// 0.4 otherwise. Example: discipline 2 at tier 0, a 60-second ride with 4 penalties, gives
        /// over = 60 - 52 = 8 and cost = 4 + 3.2 = 7.2.
        /// </summary>
        public void FinishPhase() {
            horse.controls = false;
            float over = Mathf.Max(0, elapsed - IdealTime);
            float cost = penalties + over * (discipline == 0 ? 0.1f : 0.4f);
            profile.energy = Mathf.Max(0, profile.energy - 4); profile.bond = Mathf.Min(100, profile.bond + 2);
            page = Page.Results;
            // During a competition each phase cost is stored per discipline. Only the final phase,
            // discipline 2, ranks the event and grants rewards.
            if (competition) {
                phasePenalties[discipline] = cost; eventPenalties += cost;
                if (discipline < 2) { resultTitle = Catalog.Disciplines[discipline] + " dokončena"; resultBody = "Trestné body za fázi: " + cost.ToString("0.0") + "\nCelkem v závodě: " + eventPenalties.ToString("0.0"); }
                else {
                    // Rank comes from the event total: under 25 is first, under 45 second, under
                    // 70 third, anything else fourth. A total of 44.9 gives second.
                    int rank = eventPenalties < 25 ? 1 : eventPenalties < 45 ? 2 : eventPenalties < 70 ? 3 : 4;
                    profile.starts++; profile.medals += rank <= 3 ? 1 : 0;
                    // A podium counts a win and raises profile.tier to eventTier + 1, capped at 3
                    // and never lowered. Every finish, podium or not, adds skill in all three
                    // disciplines.
                    if (rank <= 3) { profile.wins++; profile.tier = Mathf.Max(profile.tier, Mathf.Min(3, eventTier + 1)); }
                    for (int i = 0; i < 3; i++) profile.AddSkill(i, 10 + eventTier * 5);
                    resultTitle = rank == 1 ? "Vítězství patří vám!" : rank + ". místo · " + Catalog.Ranks[eventTier];
                    resultBody = "Drezura " + phasePenalties[0].ToString("0.0") + "  ·  Cross " + phasePenalties[1].ToString("0.0") + "  ·  Parkur " + phasePenalties[2].ToString("0.0") + "\nCelkem " + eventPenalties.ToString("0.0") + " trestných bodů";
                    // Indexes Catalog.Equipment with UnlockedEquipment - 1, read after the profile
                    // updates above.
                    if (rank <= 3) resultBody += "\nOdměna: " + Catalog.Equipment[profile.UnlockedEquipment - 1] + " a zkušenosti ve všech disciplínách.";
                    else resultBody += "\nZkušenosti získáváš i za dokončení. Zkus přesnější odrazy.";
                }
            }
            else {
                // Training XP is 35 minus floor(cost × 0.15), clamped to 20–35, plus 5 per tier.
                // Cost 7.2 gives 35 - 1 = 34, and cost 200 hits the floor of 20; tier 2 adds 10.
                int skill = Mathf.Clamp(35 - Mathf.FloorToInt(cost * 0.15f), 20, 35) + lessonTier * 5; profile.AddSkill(discipline, skill);
                resultTitle = cost < 8 ? "Výborný trénink!" : "Každá jízda tě posouvá";
                resultBody = Catalog.Disciplines[discipline] + " · +" + skill + " zkušeností\nČas " + TimeText(elapsed) + "  ·  " + cost.ToString("0.0") + " trestných bodů\n" + (profile.CanEnter(0) ? "Máš natrénováno na klubovou všestrannost." : "Natrénuj alespoň 20 zkušeností v každé disciplíně pro první závod.");
            }
            profile.Save();
        }
        /// <summary>
        /// After discipline 0 or 1 of a competition, starts the next discipline at the event tier;
        /// otherwise returns home.
        /// </summary>
        public void NextPhase() { if (competition && discipline < 2) StartLesson(discipline + 1, eventTier, true); else Navigate(Page.Home); }

        /// <summary>
        /// Converts the mouse into 1600x900 canvas units and ignores the left UI column (x under
        /// 485) and the header and footer bands, so pressing buttons never grooms. A 30 m raycast
        /// must then hit a collider carrying HorseTouch.
        /// </summary>
        private void CareUpdate() {
            if (!Input.GetMouseButton(0)) { brushTime = 0; return; }
            float gx = Input.mousePosition.x / Screen.width * 1600, gy = (1 - Input.mousePosition.y / Screen.height) * 900;
            if (gx < 485 || gy < 112 || gy > 780) return;
            var ray = cameraRig.ScreenPointToRay(Input.mousePosition); RaycastHit hit;
            if (!Physics.Raycast(ray, out hit, 30)) return;
            var touch = hit.collider.GetComponent<HorseTouch>(); if (!touch) return;
            // The brush (tool 0) works only on body colliders, where hoof is below 0. It adds 8
            // cleanliness per second, so going from 0 to 100 takes 12.5 seconds.
            if (careTool == 0 && touch.hoof < 0) {
                brushTime += Time.deltaTime; profile.cleanliness = Mathf.Min(100, profile.cleanliness + Time.deltaTime * 8);
                profile.bond = Mathf.Min(100, profile.bond + Time.deltaTime * 0.18f); careProgress = profile.cleanliness / 100;
                if (profile.cleanliness >= 100) Toast("Srst je krásně čistá.", 3.5f);
            }
            if (careTool == 1 && touch.hoof >= 0) {
                // The hook (tool 1) fills the touched hoof at 0.45 per second, about 2.2 seconds
                // each. profile.hooves is raised to 25 per hoof-equivalent of total progress and
                // is never lowered here.
                int index = touch.hoof; hoofCare[index] = Mathf.Min(1, hoofCare[index] + Time.deltaTime * 0.45f); hoovesDone[index] = hoofCare[index] >= 1;
                float total = 0; foreach (float v in hoofCare) total += v; profile.hooves = Mathf.Max(profile.hooves, total * 25); careProgress = total / 4;
                if (hoovesDone[index]) Toast("Kopyto " + (index + 1) + " je vyčištěné.", 3.5f);
            }
        }
        /// <summary>
        /// Feed adds 35 energy capped at 100, plus a little bond; Rest sets energy straight to
        /// full. Both save at once.
        /// </summary>
        public void Feed() { profile.energy = Mathf.Min(100, profile.energy + 35); profile.bond = Mathf.Min(100, profile.bond + 2); profile.Save(); Toast("Seno, voda a klid · energie doplněna.", 3.5f); }
        public void Rest() { profile.energy = 100; profile.Save(); Toast("Po odpočinku je kůň zase plný sil.", 3.5f); }
        /// <summary>
        /// A single message slot, so a new toast replaces the old one. The deadline uses unscaled
        /// time, so a toast also expires while paused.
        /// </summary>
        public void Toast(string text, float duration = 3.5f) { feedback = text; feedbackUntil = Time.unscaledTime + duration; }
        /// <summary>
        /// Whole seconds as mm:ss: 75.9 becomes 01:15. Minutes are not capped at 59, so 6000
        /// seconds shows 100:00.
        /// </summary>
        public static string TimeText(float t) => ((int)t / 60).ToString("00") + ":" + ((int)t % 60).ToString("00");
        private void SetQuality() { QualitySettings.antiAliasing = profile.highQuality ? 2 : 0; QualitySettings.shadows = profile.highQuality ? ShadowQuality.All : ShadowQuality.Disable; QualitySettings.shadowDistance = profile.highQuality ? 85 : 0; }
        /// <summary>
        /// Synthesizes a 12-second mono loop at 16 kHz: smoothed noise for wind plus a short chirp
        /// in the first 0.65 seconds of every 3.6-second window. The fixed seed produces the same
        /// sound on every run.
        /// </summary>
        private void CreateAmbience() {
            int rate = 16000, samples = rate * 12; float[] data = new float[samples]; var random = new System.Random(58); float filt = 0;
            for (int i = 0; i < samples; i++) {
                // filt is a one-pole low-pass of white noise with a Lerp factor of 0.035. Each
                // chirp has a sin² envelope over its 0.65 seconds, and its pitch wobbles with a
                // sine at 21 rad/s.
                float time = i / (float)rate; filt = Mathf.Lerp(filt, (float)random.NextDouble() * 2 - 1, 0.035f); float chirp = 0; float local = time % 3.6f; if (local < 0.65f) { float env = Mathf.Pow(Mathf.Sin(local / 0.65f * Mathf.PI), 2); chirp = Mathf.Sin(time * (4200 + Mathf.Sin(time * 21) * 600)) * env * 0.045f; }
                // Linear ramps of one third of a second at both ends fade the clip in and out, so
                // the loop point does not click.
                data[i] = (filt * 0.22f + chirp) * Mathf.Min(1, time * 3) * Mathf.Min(1, (12 - time) * 3);
            }
            var clip = AudioClip.Create("Vítr a ptáci", samples, 1, rate, false); clip.SetData(data, 0); ambience = gameObject.AddComponent<AudioSource>(); ambience.clip = clip; ambience.loop = true; ambience.Play();
        }
        /// <summary>
        /// Transient profiles skip this handler entirely. Losing focus mid-ride pauses exactly as
        /// Escape does, and any other focus change saves.
        /// </summary>
        void OnApplicationFocus(bool focus) { if (profile != null && profile.transient) return; if (!focus && Riding && !paused) { paused = true; horse.controls = false; Time.timeScale = 0; } profile?.Save(); }
        void OnApplicationQuit() { profile?.Save(); Time.timeScale = 1; }

        /// <summary>
        /// Renders only the camera, without the GUI, into an off-screen 1600x900 target and writes
        /// it as a PNG in the folder above the data path. The previous active render texture and
        /// the camera target are restored afterwards.
        /// </summary>
        private void CaptureWorld(string name) {
            var target = new RenderTexture(1600, 900, 24, RenderTextureFormat.ARGB32); target.Create();
            var oldTarget = RenderTexture.active; cameraRig.targetTexture = target; cameraRig.Render();
            RenderTexture.active = target;
            var image = new Texture2D(1600, 900, TextureFormat.RGB24, false); image.ReadPixels(new Rect(0, 0, 1600, 900), 0, 0); image.Apply();
            System.IO.File.WriteAllBytes(System.IO.Path.Combine(Application.dataPath, "..", name + "-world.png"), image.EncodeToPNG());
            cameraRig.targetTexture = null; RenderTexture.active = oldTarget; target.Release(); Destroy(target); Destroy(image);
        }
        /// <summary>
        /// Swaps in a fresh transient profile, which also makes OnApplicationFocus skip its work.
        /// The checks then run in order: ground surfaces, gait animation, fence collision, a
        /// physical jump, lesson unlock and a full event. The first failed check throws.
        /// </summary>
        private System.Collections.IEnumerator VerifyPlayer() {
            profile = new RiderProfile { transient = true }; horse.profile = profile; horse.ApplyLook(); yield return new WaitForSeconds(1);
            CaptureWorld("home");
            ScreenCapture.CaptureScreenshot(System.IO.Path.Combine(Application.dataPath, "..", "home.png"));
            var yard = world.transform.Find("Dvůr").GetComponent<Renderer>(); var grass = world.transform.Find("Louky").GetComponent<MeshCollider>();
            // Samples a 4 × 3 grid. Each point must hit the meadow collider from above, and the
            // yard renderer's top must sit more than 0.04 m above that hit.
            foreach (float x in new[] {-15f, -5f, 5f, 15f}) foreach (float z in new[] {-20f, -10f, 0f}) {
                    if (!grass.Raycast(new Ray(new Vector3(x, 20, z), Vector3.down), out RaycastHit groundHit, 40) || yard.bounds.max.y - groundHit.point.y <= 0.04f) throw new Exception("Yard/grass surfaces overlap.");
                }
            // Pushes pending transform changes to the physics engine before the motion checks.
            Physics.SyncTransforms();
            foreach (int model in new[] { 1, 4 }) {
                horse.SelectModel(model); horse.SetMounted(true);
                // For models 1 and 4 at four speeds, a named leg bone must rotate at least 2
                // degrees away from its first pose within twelve samples taken 0.055 seconds
                // apart.
                foreach (float pace in new[] { 1.8f, 4f, 7f, 10f }) {
                    horse.Teleport(Countryside.At(0, 75, 0), 0); horse.speed = pace; horse.SetPace(pace); horse.controls = true;
                    yield return new WaitForSeconds(0.4f);
                    Transform leg = null;
                    foreach (var t in horse.visual.GetComponentsInChildren<Transform>()) if (t.name == (model == 4 ? "upperarm_L" : "Bone_L.001")) { leg = t; break; }
                    if (!leg) throw new Exception("Missing animated limb.");
                    Quaternion first = leg.localRotation; float movement = 0;
                    for (int sample = 0; sample < 12; sample++) { yield return new WaitForSeconds(0.055f); movement = Mathf.Max(movement, Quaternion.Angle(first, leg.localRotation)); }
                    if (movement < 2f) throw new Exception("Gait stopped animating: model=" + model + " speed=" + pace + " motion=" + movement);
                    Debug.Log("GAIT_VERIFIED model=" + model + " speed=" + pace + " motion=" + movement);
                }
            }
            // Drives model 1 at speed 10 facing 180 degrees. After 1.4 seconds the check fails if
            // z has gone below -78.6 or speed is still above 0.1, so the fence must have stopped
            // the horse.
            horse.SelectModel(1); horse.Teleport(Countryside.At(-60, -73, 0), 180); horse.speed = 10; horse.SetPace(10); horse.controls = true;
            yield return new WaitForSeconds(1.4f);
            if (horse.transform.position.z < -78.6f || horse.speed > 0.1f) throw new Exception("Horse passed through arena fence.");
            Debug.Log("FENCE_COLLISION_VERIFIED z=" + horse.transform.position.z); horse.controls = false;
            Navigate(Page.Home); yield return new WaitForSeconds(0.5f);
            Navigate(Page.Horse); yield return new WaitForSeconds(0.5f); ScreenCapture.CaptureScreenshot(System.IO.Path.Combine(Application.dataPath, "..", "horse.png"));
            // Physical jump trigger, not an API transition.
            StartLesson(1, 0); horse.SetPace(7); bool photographed = false;
            // Rides lesson 1 physically, jumping whenever the horse is grounded within 4.3 m of
            // gate 0, and gives up after 12 seconds of ride time. Images are taken once, the first
            // time the jump phase passes 0.35.
            while (gateIndex == 0 && elapsed < 12) {
                if (Vector3.Distance(horse.transform.position, world.gates[0].position) < 4.3f && !horse.Airborne) horse.Jump();
                if (horse.JumpPhase > 0.35f && !photographed) { photographed = true; CaptureWorld("cross"); ScreenCapture.CaptureScreenshot(System.IO.Path.Combine(Application.dataPath, "..", "cross.png")); }
                yield return null;
            }
            // Passes only if exactly the first gate was crossed, with zero penalties.
            if (gateIndex != 1 || penalties != 0) throw new Exception("Physical riding/jump gate crossing failed: " + gateIndex + " / " + penalties);
            // Completes every gate of all three lessons at zero cost. The last call reaches
            // FinishPhase, which grants the XP needed for event 0.
            for (int d = 0; d < 3; d++) { StartLesson(d, 0); for (int i = 0; i < world.gates.Count; i++) CompleteGate(0); }
            if (!profile.CanEnter(0)) throw new Exception("First event should unlock after all lessons");
            // Runs the three phases of event 0 at zero cost, calling NextPhase between them, so
            // the total of 0 ranks first.
            StartEvent(0); for (int d = 0; d < 3; d++) { for (int i = world.gates.Count; i > 0; i--) CompleteGate(0); if (d < 2) NextPhase(); }
            // Starting from a fresh profile, one podium must produce exactly one win and two
            // unlocked equipment sets.
            if (profile.wins != 1 || profile.UnlockedEquipment != 2) throw new Exception("Competition reward was not granted exactly once");
            Navigate(Page.Models); yield return new WaitForSeconds(0.4f); ScreenCapture.CaptureScreenshot(System.IO.Path.Combine(Application.dataPath, "..", "models.png"));
            // The model 4 image is taken only when that model is available.
            if (horse.HasModel(4)) { horse.SelectModel(4); horse.SetMounted(true); yield return new WaitForSeconds(0.5f); CaptureWorld("warhorse"); }
            Debug.Log("ZALNOVAN_PLAYER_VERIFY_OK");
            System.IO.File.WriteAllText(System.IO.Path.Combine(Application.dataPath, "..", "verification.txt"), "PASS: startup, horse, all lessons, event unlock, three phases, equipment reward, model catalog.\n");
            yield return new WaitForSeconds(0.5f); Application.Quit();
        }

        // UI interface is intentionally kept in one code-defined scale layer.
        private void InitUI() {
            // Built lazily on the first OnGUI call. Loads fonts from Resources; the body font
            // falls back to the built-in font, and the display font falls back to the body font.
            bodyFont = Resources.Load<Font>("Fonts/Body") ?? Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
            displayFont = Resources.Load<Font>("Fonts/Display") ?? bodyFont;
            round = new Texture2D(32, 32, TextureFormat.RGBA32, false); disc = new Texture2D(32, 32, TextureFormat.RGBA32, false);
            // round is a rounded-square alpha mask: each pixel's distance to the clamped inner
            // square from 7 to 24 fades alpha over about 8 px at the corners. disc is a filled
            // circle of radius 16 around the centre, with about a one-pixel soft edge.
            for (int y = 0; y < 32; y++) for (int x = 0; x < 32; x++) { float cx = Mathf.Clamp(x, 7, 24), cy = Mathf.Clamp(y, 7, 24); round.SetPixel(x, y, new Color(1, 1, 1, Mathf.Clamp01(8 - Mathf.Sqrt((x - cx) * (x - cx) + (y - cy) * (y - cy))))); disc.SetPixel(x, y, new Color(1, 1, 1, Mathf.Clamp01(16 - Vector2.Distance(new Vector2(x, y), new Vector2(15.5f, 15.5f))))); }
            round.Apply(); disc.Apply();
            // Horizontal fade from 0.95 alpha on the left to 0 on the right, with exponent 1.4.
            // OnGUI draws it behind the left-side UI on every non-riding page.
            gradient = new Texture2D(256, 1, TextureFormat.RGBA32, false); for (int x = 0; x < 256; x++) gradient.SetPixel(x, 0, new Color(0.035f, 0.065f, 0.05f, Mathf.Pow(1 - x / 255f, 1.4f) * 0.95f)); gradient.Apply();
            textStyle = new GUIStyle { font = bodyFont, wordWrap = true, richText = false, normal = { textColor = ink } };
            // Button and field styles use the plain white texture, so GUI.backgroundColor alone
            // decides their colour.
            buttonStyle = new GUIStyle(textStyle) { alignment = TextAnchor.MiddleCenter, fontSize = 17 }; buttonStyle.normal.background = Texture2D.whiteTexture; buttonStyle.hover.background = Texture2D.whiteTexture; buttonStyle.active.background = Texture2D.whiteTexture;
            fieldStyle = new GUIStyle(textStyle) { fontSize = 21, padding = new RectOffset(14, 12, 9, 8), alignment = TextAnchor.MiddleLeft, normal = { textColor = ink, background = Texture2D.whiteTexture }, focused = { textColor = ink, background = Texture2D.whiteTexture } };
            initializedUI = true;
        }
        private GUIStyle textStyle, buttonStyle, fieldStyle; private Vector2 modelScroll; private bool initializedUI;
        private int outfitTab;
        private void OnGUI() {
            if (!initialized) return; if (!initializedUI) InitUI(); if (screenshotMode) return;
            // All layout is in a virtual 1600x900 canvas. This matrix scales it to the real
            // screen, stretching it when the aspect ratio differs.
            GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(Screen.width / 1600f, Screen.height / 900f, 1));
            // Riding draws only the HUD and the optional pause overlay; the header, footer and
            // page backdrop are skipped.
            if (Riding) { RideHUD(); if (paused) PauseUI(); return; }
            var oldColor = GUI.color; GUI.color = Color.white; GUI.DrawTexture(new Rect(0, 0, 950, 900), gradient); GUI.color = oldColor;
            Header();
            switch (page) { case Page.Home: HomeUI(); break; case Page.Horse: HorseUI(); break; case Page.Rider: RiderUI(); break; case Page.Stable: StableUI(); break; case Page.Training: TrainingUI(); break; case Page.Events: EventsUI(); break; case Page.Results: ResultsUI(); break; case Page.Settings: SettingsUI(); break; case Page.Models: ModelsUI(); break; }
            Footer();
            if (Time.unscaledTime < feedbackUntil) { Panel(new Rect(510, 795, 660, 52), panel); Text(feedback, 530, 805, 620, 35, 16, ink, TextAnchor.MiddleCenter); }
        }
        /// <summary>
        /// Every label shares one mutable textStyle, so each call sets font, size, colour and
        /// alignment again before drawing.
        /// </summary>
        private void Text(string text, float x, float y, float w, float h, int size = 18, Color? color = null, TextAnchor align = TextAnchor.UpperLeft, bool serif = false) { textStyle.font = serif ? displayFont : bodyFont; textStyle.fontSize = size; textStyle.normal.textColor = color ?? ink; textStyle.alignment = align; GUI.Label(new Rect(x, y, w, h), text, textStyle); }
        private void Panel(Rect r, Color? color = null) { var old = GUI.color; GUI.color = color ?? panel; GUI.DrawTexture(r, round); GUI.color = old; }
        private void RectColor(Rect r, Color color) { var old = GUI.color; GUI.color = color; GUI.DrawTexture(r, Texture2D.whiteTexture); GUI.color = old; }
        /// <summary>
        /// Colour by state: disabled is dark, primary is gold, and the rest are green, lighter
        /// under the mouse. GUI.enabled and backgroundColor are restored after drawing. Returns
        /// true only on the frame the click lands.
        /// </summary>
        private bool Button(string title, float x, float y, float w, float h = 46, bool primary = false, bool enabled = true) { var r = new Rect(x, y, w, h); bool hover = r.Contains(Event.current.mousePosition); var oldColor = GUI.backgroundColor; bool oldEnabled = GUI.enabled; GUI.enabled = enabled; GUI.backgroundColor = !enabled ? new Color(0.13f, 0.17f, 0.14f) : primary ? (hover ? new Color(0.76f, 0.63f, 0.39f) : gold) : (hover ? new Color(0.28f, 0.36f, 0.29f) : new Color(0.16f, 0.22f, 0.18f)); buttonStyle.normal.textColor = primary ? new Color(0.1f, 0.13f, 0.1f) : enabled ? ink : muted; buttonStyle.hover.textColor = buttonStyle.normal.textColor; buttonStyle.active.textColor = buttonStyle.normal.textColor; bool pressed = GUI.Button(r, title, buttonStyle); GUI.backgroundColor = oldColor; GUI.enabled = oldEnabled; return pressed; }
        private void Rule(float x, float y, float w) => RectColor(new Rect(x, y, w, 1), new Color(0.65f, 0.72f, 0.62f, 0.2f));
        private void Eyebrow(string t, float x = 72, float y = 152, float w = 500) => Text(t.ToUpperInvariant(), x, y, w, 26, 13, gold);
        private void Title(string title, string subtitle) { Eyebrow(page == Page.Models ? "Knihovna koní" : "Statek Zalnovan"); Text(title, 70, 183, 520, 70, 49, ink, TextAnchor.UpperLeft, true); Text(subtitle, 73, 257, 440, 60, 17, muted); }
        private void Header() {
            // The title text doubles as a borderless button back to Home.
            RectColor(new Rect(0, 0, 1600, 102), new Color(0.045f, 0.075f, 0.06f, 0.87f)); if (GUI.Button(new Rect(64, 18, 250, 48), "Zalnovan", new GUIStyle(textStyle) { font = displayFont, fontSize = 42, normal = { textColor = ink }, alignment = TextAnchor.MiddleLeft })) Navigate(Page.Home);
            Text("JEZDECKÝ PŘÍBĚH", 68, 66, 250, 20, 10, gold);
            string[] labels = { "Stáj", "Můj kůň", "Jezdkyně", "Trénink", "Závody" }; Page[] pages = { Page.Stable, Page.Horse, Page.Rider, Page.Training, Page.Events };
            // Tabs are spaced 152 px apart starting at x 542. The active page is drawn in gold
            // with a short underline.
            for (int i = 0; i < labels.Length; i++) { float x = 542 + i * 152; bool active = page == pages[i]; if (GUI.Button(new Rect(x, 27, 142, 48), labels[i], new GUIStyle(textStyle) { font = bodyFont, fontSize = 18, alignment = TextAnchor.MiddleCenter, normal = { textColor = active ? gold : ink } })) Navigate(pages[i]); if (active) RectColor(new Rect(x + 35, 84, 72, 2), gold); }
            if (Button("Nastavení", 1375, 29, 147, 42)) Navigate(Page.Settings);
        }
        private void Footer() { RectColor(new Rect(0, 853, 1600, 47), new Color(0.045f, 0.075f, 0.06f, 0.83f)); Text("ZALNOVAN  /  HRATELNÝ PROTOTYP", 68, 870, 420, 20, 11, muted); Text("Pravé tlačítko myši · otočit pohled", 575, 868, 480, 22, 13, muted, TextAnchor.MiddleCenter); Text("Postup se ukládá automaticky", 1170, 868, 350, 22, 13, muted, TextAnchor.MiddleRight); }
        private void HomeUI() {
            Eyebrow("Vítej doma"); Text("Tvůj kůň.\nVaše cesta.", 68, 190, 540, 180, 75, ink, TextAnchor.UpperLeft, true);
            Text("Od prvního vyčištěného kopyta až po\nzávěrečný skok Zlaté podkovy.", 74, 390, 430, 70, 20, ink);
            // The first press marks the profile created and opens the Horse page; later presses go
            // straight to the stable.
            if (Button(profile.created ? "Pokračovat ve stáji  →" : "Seznámit se s koněm  →", 74, 490, 359, 57, true)) { bool existing = profile.created; profile.created = true; Navigate(existing ? Page.Stable : Page.Horse); }
            if (Button("Vyrazit na trénink", 74, 564, 359, 50)) Navigate(Page.Training);
            Rule(74, 650, 390); Text(profile.horseName, 74, 672, 350, 48, 31, ink, TextAnchor.UpperLeft, true); Text(Catalog.Breeds[profile.breed] + "  ·  Úroveň " + profile.Level, 74, 722, 440, 26, 15, muted);
            Panel(new Rect(1210, 654, 310, 151), new Color(0.065f, 0.1f, 0.085f, 0.82f)); Text("VAŠE SPOJENÍ", 1234, 675, 250, 20, 11, gold); Text(Mathf.RoundToInt(profile.bond) + " %", 1234, 701, 250, 44, 36, ink, TextAnchor.UpperLeft, true); Text("Každá péče buduje důvěru.", 1234, 758, 260, 28, 14, muted);
        }
        /// <summary>
        /// The arrows cycle value within the first min(available, items.Length) entries and wrap
        /// both ways. Adding the count before subtracting keeps the modulo non-negative: with
        /// available 2 and value 0, left gives (0 + 2 - 1) % 2 = 1.
        /// </summary>
        private int Choice(string label, string[] items, int value, float y, float x = 74, float w = 365, int available = 99) {
            Text(label, x, y, w, 23, 14, muted); float arrowY = y + 29; if (Button("‹", x, arrowY, 40, 42)) value = (value + Mathf.Min(available, items.Length) - 1) % Mathf.Min(available, items.Length);
            Panel(new Rect(x + 43, arrowY, w - 86, 42), new Color(0.12f, 0.18f, 0.14f, 0.93f)); Text(items[value], x + 51, arrowY + 1, w - 102, 40, 17, ink, TextAnchor.MiddleCenter);
            if (Button("›", x + w - 40, arrowY, 40, 42)) value = (value + 1) % Mathf.Min(available, items.Length); return value;
        }
        /// <summary>
        /// GUI.TextField caps the name at 24 characters.
        /// </summary>
        private string NameField(string label, string value, float y) { Text(label, 74, y, 365, 22, 14, muted); var old = GUI.backgroundColor; GUI.backgroundColor = new Color(0.13f, 0.2f, 0.16f); string result = GUI.TextField(new Rect(74, y + 28, 365, 44), value, 24, fieldStyle); GUI.backgroundColor = old; return result; }
        private void HorseUI() {
            // LookHash is read before and after the controls. If anything changed, the look is
            // reapplied to the horse and saved, once per frame.
            Title("Seznamte se.", "Vyber si svého parťáka. Výstroj můžeš měnit kdykoli."); int old = LookHash();
            profile.horseName = NameField("Jméno koně", profile.horseName, 321);
            profile.breed = Choice("Plemeno · proporce pracovního modelu", Catalog.Breeds, profile.breed, 414);
            profile.coat = Choice("Zbarvení srsti", Catalog.Coats, profile.coat, 505);
            profile.mane = Choice("Barva hřívy", Catalog.Manes, profile.mane, 596);
            profile.braid = Choice("Úprava hřívy", Catalog.Braids, profile.braid, 687);
            if (Button("Modely koní  →", 479, 326, 219, 46)) Navigate(Page.Models);
            if (Button("Výstroj a dečky  →", 479, 388, 219, 46)) Navigate(Page.Rider);
            if (Button("Do stáje  →", 479, 711, 219, 52, true)) { profile.created = true; Navigate(Page.Stable); }
            if (old != LookHash()) { horse.ApplyLook(); profile.Save(); }
            Panel(new Rect(1150, 727, 370, 76), new Color(0.065f, 0.1f, 0.085f, 0.82f)); Text(profile.horseName, 1170, 738, 330, 34, 26, ink, TextAnchor.UpperLeft, true); Text(Catalog.Coats[profile.coat] + "  ·  " + Catalog.Breeds[profile.breed], 1170, 776, 330, 24, 13, muted);
        }
        /// <summary>
        /// A weighted sum of every appearance field with large, widely spaced multipliers. It is
        /// only compared between two reads in the same frame to detect a change.
        /// </summary>
        private int LookHash() => profile.breed + profile.coat * 7 + profile.mane * 41 + profile.braid * 191 + profile.pad * 709 + profile.saddle * 2539 + profile.boots * 10007 + profile.bridle * 30011 + profile.skin * 90023 + profile.hair * 360007 + profile.jacket * 1500017 + profile.breeches * 6000011 + profile.helmet * 24000001;
        private void RiderUI() {
            Title("Připravená do sedla.", "Slaď sebe i svého koně. Další kolekce získáš na závodech.");
            if (Button("Jezdkyně", 74, 325, 178, 40, outfitTab == 0)) outfitTab = 0; if (Button("Výstroj koně", 263, 325, 178, 40, outfitTab == 1)) outfitTab = 1;
            int old = LookHash();
            if (outfitTab == 0) {
                profile.riderName = NameField("Jméno jezdkyně", profile.riderName, 389); profile.skin = Choice("Odstín pleti", new[] { "Světlý", "Střední", "Tmavší", "Tmavý" }, profile.skin, 481);
                profile.hair = Choice("Vlasy", new[] { "Hnědé", "Blond", "Černé", "Zrzavé" }, profile.hair, 572); profile.jacket = Choice("Sako / jezdecký top", new[] { "Námořnická", "Šalvějová", "Bordó", "Písková" }, profile.jacket, 663);
                profile.helmet = Choice("Přilba", new[] { "Námořnická", "Šalvějová", "Bordó", "Písková" }, profile.helmet, 389, 480, 305); profile.breeches = Choice("Rajtky", new[] { "Béžové", "Šedé", "Antracitové", "Bílé" }, profile.breeches, 481, 480, 305);
            } else {
                // unlocked limits each equipment selector to the first entries of
                // Catalog.Equipment.
                int unlocked = profile.UnlockedEquipment;
                profile.saddle = Choice("Sedlo", Catalog.Equipment, profile.saddle, 389, 74, 365, unlocked); profile.bridle = Choice("Uzdečka", Catalog.Equipment, profile.bridle, 481, 74, 365, unlocked);
                profile.pad = Choice("Podsedlová dečka", Catalog.Equipment, profile.pad, 573, 74, 365, unlocked); profile.boots = Choice("Chrániče nohou", Catalog.Equipment, profile.boots, 665, 74, 365, unlocked);
                Text("ODEMČENO " + unlocked + " / 4 KOLEKCE", 480, 394, 330, 25, 13, gold); Text("Umístění na stupních vítězů přináší další sadu výstroje.", 480, 441, 290, 80, 18, ink); Text("Sportovní sedlo, uzdečka, dečka a chrániče jsou vidět přímo na koni.", 480, 560, 290, 100, 16, muted);
            }
            if (Button("Hotovo  →", 480, 711, 260, 52, true)) Navigate(Page.Stable);
            if (old != LookHash()) { horse.ApplyLook(); profile.Save(); }
        }
        /// <summary>
        /// The fill bar width is value / 100 clamped to 0–1, and the percentage label is rounded to
        /// a whole number.
        /// </summary>
        private void Meter(string name, float value, float x, float y, float w = 365, Color? c = null) { Text(name, x, y, w - 70, 25, 15); int n = Mathf.RoundToInt(value); Text(n + " %", x + w - 70, y, 70, 25, 15, muted, TextAnchor.UpperRight); RectColor(new Rect(x, y + 30, w, 4), new Color(0.25f, 0.31f, 0.26f)); RectColor(new Rect(x, y + 30, w * Mathf.Clamp01(value / 100), 4), c ?? sage); }
        private void StableUI() {
            Title("Chvíle jen pro vás.", "Pohlaď, vyčisti a připrav svého koně na další společnou jízdu.");
            Meter("Čistota srsti", profile.cleanliness, 74, 329); Meter("Péče o kopyta", profile.hooves, 74, 392); Meter("Energie", profile.energy, 74, 455);
            if (Button("Kartáč", 74, 537, 176, 47, careTool == 0)) { careTool = 0; Toast("Podrž levé tlačítko na těle koně."); } if (Button("Kopytní háček", 262, 537, 177, 47, careTool == 1)) { careTool = 1; Toast("Podrž tlačítko na každém ze čtyř kopyt."); }
            Text(careTool == 0 ? "Podrž levé tlačítko myši na srsti koně.\nPravým tlačítkem si koně otočíš." : "Najdi všechna čtyři kopyta a každé vyčisti podržením tlačítka.", 74, 603, 372, 70, 17);
            if (Button("Seno a voda", 74, 700, 176, 46)) Feed(); if (Button("Odpočinek", 262, 700, 177, 46)) Rest();
            if (Button("Jdeme trénovat  →", 74, 767, 365, 50, true)) Navigate(Page.Training);
            // Projects each hoof to screen and skips any that lie behind the camera (z below 0).
            // The rest are converted to canvas units and drawn as numbered discs, gold until
            // cleaned and sage afterwards.
            if (careTool == 1) foreach (var touch in horse.visual.GetComponentsInChildren<HorseTouch>()) if (touch.hoof >= 0) {
                        var p = cameraRig.WorldToScreenPoint(touch.transform.position); if (p.z < 0) continue; float x = p.x / Screen.width * 1600, y = (1 - p.y / Screen.height) * 900;
                        var old = GUI.color; GUI.color = hoovesDone[touch.hoof] ? sage : gold; GUI.DrawTexture(new Rect(x - 17, y - 17, 34, 34), disc); GUI.color = old; Text((touch.hoof + 1).ToString(), x - 16, y - 16, 32, 32, 14, panel, TextAnchor.MiddleCenter);
                    }
        }
        private void TrainingUI() {
            Title("Každý krok se počítá.", "Vyber disciplínu. Dokončené lekce přidávají zkušenosti a otevírají závody."); string[] copy = { "Přechody, přesnost a souhra.\nSleduj chod u každého písmene.", "Louky, svahy a přírodní překážky.\nNajdi rytmus a správný okamžik odrazu.", "Barevné bariéry a přesné nájezdy.\nRozhoduje čistota i čas." };
            // The lesson tier is Skill(i) / 50 in integer division, clamped 0 to 3, so 120 XP
            // gives tier 2.
            for (int i = 0; i < 3; i++) { float y = 337 + i * 143; Panel(new Rect(73, y, 475, 127), new Color(0.07f, 0.12f, 0.09f, 0.92f)); Text("0" + (i + 1), 92, y + 18, 42, 37, 26, gold, TextAnchor.UpperLeft, true); Text(Catalog.Disciplines[i], 147, y + 15, 290, 35, 27, ink, TextAnchor.UpperLeft, true); Text(copy[i], 147, y + 58, 305, 49, 15, muted); if (Button("Jet  →", 440, y + 17, 87, 36, true)) StartLesson(i, Mathf.Clamp(profile.Skill(i) / 50, 0, 3)); }
            Text("ZKUŠENOSTI", 73, 790, 170, 23, 12, gold); Text("Drezura " + profile.dressage + "    Cross " + profile.cross + "    Parkur " + profile.jumping, 217, 787, 430, 30, 16);
        }
        private void EventsUI() {
            Title("Tři disciplíny. Jeden tým.", "Všestrannost spojuje drezuru, cross country a parkur do jediného závodu.");
            // Four event ranks. A locked rank shows the XP it needs and a disabled button; an open
            // one calls StartEvent.
            for (int i = 0; i < 4; i++) { float y = 334 + i * 116; bool open = profile.CanEnter(i); Panel(new Rect(74, y, 510, 103), new Color(0.07f, 0.12f, 0.09f, 0.93f)); Text(Catalog.Ranks[i], 94, y + 14, 330, 34, 25, ink, TextAnchor.UpperLeft, true); Text(open ? "Připraveno · 3 navazující fáze" : "Potřeba " + profile.RequiredXP(i) + " XP v každé disciplíně", 94, y + 62, 340, 26, 14, open ? gold : muted); if (Button(open ? "Start  →" : "Zamčeno", 447, y + 23, 115, 42, open, open)) StartEvent(i); }
            Text("Pořadí se určuje podle cílových výsledků. Za umístění do 3. místa získáš novou výstroj.", 74, 808, 550, 40, 13, muted);
        }
        private void ModelsUI() {
            Title("Vyber si svého koně.", "Dostupné modely lze prohlížet hned. Knihovna obsahuje i vybrané externí kandidáty.");
            // A fixed 570 px content height holds rows spaced 95 px apart.
            modelScroll = GUI.BeginScrollView(new Rect(73, 325, 640, 453), modelScroll, new Rect(0, 0, 610, 570));
            for (int i = 0; i < Catalog.Models.Length; i++) {
                float y = i * 95; bool imported = horse.HasModel(i); Panel(new Rect(0, y, 610, 83), new Color(0.08f, 0.13f, 0.1f, 0.94f));
                Text(Catalog.Models[i], 17, y + 11, 405, 29, 20, ink, TextAnchor.UpperLeft); Text(imported ? (i == 1 ? "Štíhlejší sportovní úprava CC0 modelu" : "Importovaný model · připravený k prohlížení") : "Zatím neimportováno · oficiální zdroj", 17, y + 49, 405, 25, 13, imported ? gold : muted);
                // An imported model is selected, stored in the profile and saved. Any other model
                // opens its catalog link in the browser.
                if (Button(imported ? (horse.modelIndex == i ? "Vybráno" : "Vybrat") : "Zdroj ↗", 443, y + 21, 149, 42, horse.modelIndex == i)) { if (imported) { selectedModel = i; horse.SelectModel(i); profile.model = i; profile.Save(); } else Application.OpenURL(Catalog.ModelLinks[i]); }
            }
            GUI.EndScrollView(); if (Button("Zpět k mému koni", 74, 796, 365, 42)) Navigate(Page.Horse);
        }
        private void SettingsUI() {
            Title("Pohodlí v sedle.", "Nastav si hru podle svého počítače."); Text("Hlasitost přírody a kopyt", 74, 337, 365, 30, 19);
            profile.volume = GUI.HorizontalSlider(new Rect(74, 390, 365, 22), profile.volume, 0, 1);
            // The quality toggle is applied immediately through SetQuality, not only at the next
            // start.
            if (Button(profile.highQuality ? "Grafika: vyšší" : "Grafika: úsporná", 74, 447, 365, 48)) { profile.highQuality = !profile.highQuality; SetQuality(); profile.Save(); }
            if (Button(profile.guide ? "Vodicí kruhy: zapnuté" : "Vodicí kruhy: vypnuté", 74, 514, 365, 48)) { profile.guide = !profile.guide; profile.Save(); }
            Text("OVLÁDÁNÍ", 74, 603, 365, 24, 13, gold); Text("W / S nebo ↑ / ↓   Zrychlit / zpomalit\nA / D nebo ← / →   Zatočit\n1 / 2 / 3 / 4   Krok / klus / cval / trysk\nMezerník   Skok     X   Zastavit\nR   Nový nájezd     Esc   Pauza\nPravá myš   Kamera     Kolečko   Vzdálenost", 74, 640, 475, 156, 17);
        }
        /// <summary>
        /// The main button calls NextPhase, which continues a competition or returns home. The
        /// extra retry button appears only after training and repeats the same discipline and tier.
        /// </summary>
        private void ResultsUI() { Panel(new Rect(74, 155, 650, 637), new Color(0.055f, 0.1f, 0.075f, 0.97f)); Eyebrow(competition ? Catalog.Ranks[eventTier] : "Trénink dokončen", 104, 185, 500); Text(resultTitle, 100, 238, 588, 146, 48, ink, TextAnchor.UpperLeft, true); Rule(104, 400, 580); Text(resultBody, 104, 434, 563, 176, 20); if (Button(competition && discipline < 2 ? "Pokračovat: " + Catalog.Disciplines[discipline + 1] + "  →" : "Zpět na statek  →", 104, 645, 420, 54, true)) NextPhase(); if (!competition && Button("Ještě jeden trénink", 104, 716, 420, 44)) StartLesson(discipline, lessonTier); }
        private void RideHUD() {
            // Draws nothing once every gate is done; FinishPhase has already switched the page to
            // Results by then.
            if (gateIndex >= world.gates.Count) return; var target = world.gates[gateIndex]; float distance = Vector2.Distance(new Vector2(horse.transform.position.x, horse.transform.position.z), new Vector2(target.position.x, target.position.z));
            Panel(new Rect(38, 31, 414, 109)); Text(competition ? Catalog.Ranks[eventTier] : "VOLNÝ TRÉNINK", 58, 47, 370, 24, 11, gold); Text(Catalog.Disciplines[discipline], 57, 79, 370, 44, 32, ink, TextAnchor.UpperLeft, true);
            Panel(new Rect(511, 31, 578, 109)); Text((gateIndex + 1) + " / " + world.gates.Count + "   ·   " + target.label, 534, 48, 530, 32, 22, ink, TextAnchor.MiddleCenter); Text(discipline == 0 ? "Požadovaný chod: " + target.gait + (target.halt ? " · vydrž 1,5 s" : "") : Mathf.RoundToInt(distance) + " m k překážce", 534, 91, 530, 26, 16, gold, TextAnchor.MiddleCenter);
            Panel(new Rect(1144, 31, 418, 109)); Text(TimeText(elapsed), 1166, 48, 160, 45, 34, ink, TextAnchor.MiddleLeft); Text(penalties.ToString("0") + " TB", 1370, 48, 168, 45, 30, gold, TextAnchor.MiddleRight); Text("Ideální čas " + TimeText(IdealTime), 1168, 102, 366, 22, 13, muted);
            // The guide label sits above the gate and is clamped to x 110–1490 and y 172–660,
            // keeping it on screen between the HUD panels. It is skipped when the gate is behind
            // the camera.
            if (profile.guide) { var p = cameraRig.WorldToScreenPoint(target.position + Vector3.up * (target.height + 1.25f)); if (p.z > 0) { float x = Mathf.Clamp(p.x / Screen.width * 1600, 110, 1490), y = Mathf.Clamp((1 - p.y / Screen.height) * 900, 172, 660); Panel(new Rect(x - 63, y - 20, 126, 40), new Color(0.08f, 0.12f, 0.085f, 0.83f)); Text((gateIndex + 1) + "  ·  " + Mathf.RoundToInt(distance) + " m", x - 61, y - 20, 122, 40, 16, gold, TextAnchor.MiddleCenter); } }
            // Ring visibility follows the guide setting every frame, so toggling it mid-ride takes
            // effect at once.
            foreach (var g in world.gates) g.ring.enabled = profile.guide;
            // The jump prompt shows only on jump gates outside dressage, while the horse is 2 to
            // 5.7 m away, faster than 3, and on the ground.
            if (discipline != 0 && target.jump && distance < 5.7f && distance > 2 && horse.speed > 3f && !horse.Airborne) { Panel(new Rect(597, 640, 406, 53), new Color(0.76f, 0.63f, 0.37f, 0.97f)); Text("MEZERNÍK  ·  ODRAZ TEĎ", 607, 645, 386, 42, 19, panel, TextAnchor.MiddleCenter); }
            // Speed is shown in km/h (m/s × 3.6). The bar is full at 10.5 and is not clamped above
            // that.
            Panel(new Rect(38, 723, 340, 139)); Text(horse.Gait, 58, 739, 230, 37, 29, ink, TextAnchor.UpperLeft, true); Text((horse.speed * 3.6f).ToString("0.0") + " km/h", 58, 785, 270, 28, 18, gold); RectColor(new Rect(58, 833, 290, 4), new Color(0.24f, 0.31f, 0.24f)); RectColor(new Rect(58, 833, 290 * horse.speed / 10.5f, 4), gold);
            Text("W / S  tempo    A / D  směr    MEZERNÍK  skok    X  stůj    R  nový nájezd    ESC  pauza", 414, 838, 1160, 30, 14, ink, TextAnchor.MiddleCenter);
            if (Time.unscaledTime < feedbackUntil) { Panel(new Rect(460, 746, 680, 57)); Text(feedback, 477, 751, 646, 47, 17, ink, TextAnchor.MiddleCenter); } Minimap(target);
        }
        private void Minimap(CourseGate target) {
            // Scale fits the gates' bounding box into 110 px, using a span of at least 25 m so
            // short courses are not over-zoomed; a 55 m span gives 2 px per metre. World z maps
            // upward, offset 15 px below the title. Only the horse dot is clamped inside the
            // panel.
            Rect r = new Rect(1364, 658, 198, 150); Panel(r); Text("TRAŤ", r.x + 14, r.y + 9, 170, 20, 10, gold);
            float minX = 999, maxX = -999, minZ = 999, maxZ = -999; foreach (var g in world.gates) { minX = Mathf.Min(minX, g.position.x); maxX = Mathf.Max(maxX, g.position.x); minZ = Mathf.Min(minZ, g.position.z); maxZ = Mathf.Max(maxZ, g.position.z); }
            float scale = 110 / Mathf.Max(25, maxX - minX, maxZ - minZ); Vector2 center = new Vector2((minX + maxX) / 2, (minZ + maxZ) / 2);
            for (int i = 0; i < world.gates.Count; i++) { var g = world.gates[i]; float sx = r.center.x + (g.position.x - center.x) * scale, sy = r.center.y + 15 - (g.position.z - center.y) * scale; var old = GUI.color; GUI.color = i == gateIndex ? gold : muted; GUI.DrawTexture(new Rect(sx - 3, sy - 3, 6, 6), disc); GUI.color = old; }
            float hx = Mathf.Clamp(r.center.x + (horse.transform.position.x - center.x) * scale, r.x + 6, r.xMax - 6), hy = Mathf.Clamp(r.center.y + 15 - (horse.transform.position.z - center.y) * scale, r.y + 28, r.yMax - 6); RectColor(new Rect(hx - 3, hy - 3, 7, 7), Color.white);
        }
        /// <summary>
        /// Resume undoes the pause state that Escape sets. Retry restarts the current phase and
        /// keeps any competition. Quit clears competition before going home.
        /// </summary>
        private void PauseUI() {
            RectColor(new Rect(0, 0, 1600, 900), new Color(0.02f, 0.04f, 0.025f, 0.65f)); Panel(new Rect(535, 266, 530, 383)); Text("Chvíle na vydechnutí", 566, 302, 470, 80, 41, ink, TextAnchor.MiddleCenter, true);
            if (Button("Pokračovat v jízdě", 600, 411, 400, 51, true)) { paused = false; Time.timeScale = 1; horse.controls = true; }
            if (Button("Zopakovat fázi", 600, 478, 400, 44)) StartLesson(discipline, competition ? eventTier : lessonTier, competition);
            if (Button("Ukončit jízdu a vrátit se", 600, 540, 400, 44)) { competition = false; Navigate(Page.Home); }
        }
    }
}
