/*
 * Holds the player's horse, rider, skill and care state as one serializable profile, stored as
 * JSON in PlayerPrefs. Load parses and normalizes a stored profile, and Save normalizes it again
 * before writing. Catalog supplies display names and colours, and the profile's integer fields act
 * as indexes into its arrays.
 */
using System;
using UnityEngine;

namespace Zalnovan {
[Serializable]
public class RiderProfile
{
    public string horseName = "Amálka";
    public string riderName = "Anna";
    public int breed, coat, mane, braid, saddle, bridle, pad, boots, skin, hair, jacket, breeches, helmet;
    public int dressage, cross, jumping, wins, starts, medals, tier;
    public float cleanliness = 72f, hooves = 65f, energy = 100f, bond = 30f;
    public float volume = .45f;
    public bool guide = true, highQuality = true, created;
    public int model = 1;
    /// <summary>
    /// NonSerialized keeps this flag out of the saved JSON. While it is set, Save writes nothing,
    /// so changes last only as long as this object.
    /// </summary>
    [NonSerialized] public bool transient;

    public int TotalXP => dressage + cross + jumping;
    /// <summary>
    /// Integer division makes a level every 60 XP. For example, 130 total XP gives 1 + 2 = 3.
    /// </summary>
    public int Level => 1 + TotalXP / 60;
    /// <summary>
    /// Each win unlocks one more equipment set, capped at 4 to match the Equipment array. For
    /// example, 0 wins gives 1 set and 5 wins gives 4.
    /// </summary>
    public int UnlockedEquipment => Mathf.Min(4, 1 + wins);
    public int RequiredXP(int rank) => 20 + rank * 25;
    /// <summary>
    /// Entry needs all three skills at the threshold. For rank 2 each skill must reach 20 + 50 =
    /// 70.
    /// </summary>
    public bool CanEnter(int rank) { return dressage >= RequiredXP(rank) && cross >= RequiredXP(rank) && jumping >= RequiredXP(rank); }
    /// <summary>
    /// Any index other than 0 or 1 falls through to jumping, and AddSkill below does the same.
    /// </summary>
    public int Skill(int d) { return d == 0 ? dressage : d == 1 ? cross : jumping; }
    public void AddSkill(int d, int amount) { if (d == 0) dressage += amount; else if (d == 1) cross += amount; else jumping += amount; }

    public void Normalize()
    {
        // The upper bounds match the lengths of the Catalog arrays these fields index, for example
        // 4 breeds for 0..3 and 5 coats for 0..4.
        breed = Mathf.Clamp(breed, 0, 3); coat = Mathf.Clamp(coat, 0, 4); mane = Mathf.Clamp(mane, 0, 3); braid = Mathf.Clamp(braid, 0, 2);
        skin = Mathf.Clamp(skin, 0, 3); hair = Mathf.Clamp(hair, 0, 3); jacket = Mathf.Clamp(jacket, 0, 3); breeches = Mathf.Clamp(breeches, 0, 3); helmet = Mathf.Clamp(helmet, 0, 3);
        // Wins must be non-negative before the next line uses UnlockedEquipment. A negative count
        // could otherwise give an upper clamp bound below zero.
        wins = Mathf.Max(0, wins); dressage = Mathf.Max(0, dressage); cross = Mathf.Max(0, cross); jumping = Mathf.Max(0, jumping);
        saddle = Mathf.Clamp(saddle, 0, UnlockedEquipment - 1); bridle = Mathf.Clamp(bridle, 0, UnlockedEquipment - 1); pad = Mathf.Clamp(pad, 0, UnlockedEquipment - 1); boots = Mathf.Clamp(boots, 0, UnlockedEquipment - 1);
        cleanliness = Mathf.Clamp(cleanliness, 0, 100); hooves = Mathf.Clamp(hooves, 0, 100); energy = Mathf.Clamp(energy, 0, 100); bond = Mathf.Clamp(bond, 0, 100);
        // Blank names fall back to the defaults, and the next line trims longer names to 24
        // characters.
        if (string.IsNullOrWhiteSpace(horseName)) horseName = "Amálka"; if (string.IsNullOrWhiteSpace(riderName)) riderName = "Anna";
        if (horseName.Length > 24) horseName = horseName.Substring(0, 24); if (riderName.Length > 24) riderName = riderName.Substring(0, 24);
    }
    public static RiderProfile Load()
    {
        // If the stored JSON fails to parse or gives null, control reaches the fresh default
        // profile below.
        try { RiderProfile p = JsonUtility.FromJson<RiderProfile>(PlayerPrefs.GetString("Zalnovan.Profile.v1", "")); if (p != null) { p.Normalize(); return p; } }
        catch { }
        return new RiderProfile();
    }
    public void Save()
    {
        if (transient) return;
        Normalize(); PlayerPrefs.SetString("Zalnovan.Profile.v1", JsonUtility.ToJson(this)); PlayerPrefs.Save();
    }
}
public static class Catalog
{
    public static readonly string[] Breeds = { "Český teplokrevník", "Anglický plnokrevník", "Hannoverský kůň", "Irský sportovní kůň" };
    public static readonly string[] Coats = { "Ryzák", "Tmavý hnědák", "Vraník", "Bělouš", "Plavák" };
    public static readonly string[] Manes = { "Přirozená", "Černá", "Světlá", "Kaštanová" };
    public static readonly string[] Braids = { "Volná hříva", "Drezurní bobíky", "Krátká sportovní" };
    public static readonly string[] Disciplines = { "Drezura", "Cross country", "Parkur" };
    public static readonly string[] Ranks = { "Klubová všestrannost", "Oblastní pohár", "Národní šampionát", "Zlatá zalnovan" };
    public static readonly string[] Equipment = { "Základní", "Lesní kolekce", "Bordó kolekce", "Šampionská kolekce" };
    public static readonly string[] Models = { "Rancher · pracovní model", "Sport · upravený Rancher", "Low Poly Horse · chi3dmodel", "All Gaits · fdoss001", "Warhorse Lite · Literock", "Horse Game Ready · abhayexe" };
    public static readonly string[] ModelLinks = { "https://opengameart.org/node/10771", "https://opengameart.org/node/10771", "https://sketchfab.com/3d-models/free-to-use-low-poly-horse-527c570af430404ba8458d473db8cc20", "https://blendswap.com/blend/28627", "https://literock-studios.itch.io/warhorse-lite", "https://sketchfab.com/3d-models/horse-riggedgame-ready-bc64f4ff7966474ca9bacd42fa73a754" };
    public static readonly Color[] PadColors = { Hex("#e7ddc5"), Hex("#637b62"), Hex("#6f3041"), Hex("#18394d") };
    public static readonly Color[] ClothColors = { Hex("#223a47"), Hex("#51634c"), Hex("#78394c"), Hex("#d2c6ac") };
    /// <summary>
    /// The result of TryParseHtmlString is ignored, so this returns whatever colour it wrote into
    /// c.
    /// </summary>
    public static Color Hex(string value) { Color c; ColorUtility.TryParseHtmlString(value, out c); return c; }
}
}
