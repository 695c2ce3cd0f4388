/*
 * Holds a fixed, in-code table of spells as MagicEntry records and offers lookups into it by
 * numeric id or by name. The public list db is the source of truth. A static constructor copies it
 * into a private dictionary keyed by id, so Get(int) is a hash lookup, while Get(string) walks the
 * list comparing lower-cased names. Each entry bundles display text, a prefab name, timing and
 * level values, a MagicType and an optional list of MagicStatus effects. Those effects' Action
 * methods apply the spell's side effects to the caster or the target.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Static-only container: its state lives in static fields that the static constructor sets up
/// before any static member is first used.
/// </summary>
public class MagicDB {
  /// <summary>
  /// Category of a spell; NORMAL is the first member and so the default value, which means any
  /// entry that never sets type counts as NORMAL.
  /// </summary>
  public enum MagicType
  {
    NORMAL,
    BATTLE,
  }

  /// <summary>
  /// One spell's record, with public fields filled by object initializers. Any field an entry
  /// leaves out keeps its default: 0 for numbers, false for bools, null for name, prefab, desc and
  /// action, and NORMAL for type.
  /// </summary>
  public class MagicEntry {
    /// <summary>
    /// Key for the dictionary built in the static constructor; ids must be unique, or that build
    /// throws when the class is first touched.
    /// </summary>
    public int id;
    /// <summary>
    /// Compared case-insensitively by Get(string); an entry whose name is null is skipped there
    /// rather than matched.
    /// </summary>
    public string name;
    /// <summary>
    /// In every entry of db this holds the same string as name.
    /// </summary>
    public string prefab;
    /// <summary>
    /// Set in every entry; the values in db run from 0.5 (id 0) up to 3.5 (id 7).
    /// </summary>
    public float time;
    public bool push;
    /// <summary>
    /// Every entry except id 0 uses exp_max 5 and lv_max 10; id 0 leaves both at 0.
    /// </summary>
    public float exp_max;
    public int lv_max;
    public string desc;
    public MagicType type;
    /// <summary>
    /// No entry in db sets st, so it stays 0 unless something assigns it later.
    /// </summary>
    public float st;
    /// <summary>
    /// Left at 0 when an entry gives no power; the largest value in db is 100, on id 1.
    /// </summary>
    public float power;
    /// <summary>
    /// Null for most entries: only ids 2, 4, 10 and 16 supply MagicStatus effects, so code that
    /// reads action has to allow for null.
    /// </summary>
    public List<MagicStatus> action;
    /// <summary>
    /// Set to true only on ids 10, 11 and 19.
    /// </summary>
    public bool move;
    /// <summary>
    /// Not set by any entry in db, so it reads 0.
    /// </summary>
    public float hurt_time;
    /// <summary>
    /// Only id 2 sets this, to 1.
    /// </summary>
    public float battle_time;
  }

  /// <summary>
  /// Id index over db, filled once by the static constructor. It holds references to the same entry
  /// objects, so changing a field on an entry shows through both lookups.
  /// </summary>
  private static Dictionary<int,MagicEntry> dict;
  /// <summary>
  /// Spell table in which ids run from 0 to 21 and each id matches the entry's position in the
  /// list. StunStatus(100, n) on ids 4 and 16 always passes its roll, because IsSuccess compares a
  /// draw below 10000 with 100 * 100. ReflectStatus and DefendStatus on id 2 apply without any
  /// roll.
  /// </summary>
  public static List<MagicEntry> db = new List<MagicEntry>() {
    new MagicEntry() {
      // The id 0 entry sets only name, prefab and a time of 0.5, so its desc, power, action and
      // level values stay at their defaults.
      id = 0,
      name = "Failed",
      prefab = "Failed",
      time = 0.5f,
    },
    new MagicEntry() {
      id = 1,
      name = "Avada Kedavra",
      prefab = "Avada Kedavra",
      time = 1,
      push = true,
      exp_max = 5,
      lv_max = 10,
      desc = "Causes instant death to the victim wherever it hits " +
          "on the body, is accompanied by a flash of green light and " +
          "a rushing noise; there is no known counter-curse, although " +
          "there are a number of ways to prevent death by it, such as " +
          "hitting it with another spell in mid-flight, dodging it, or " +
          "interrupting the caster. It is one of the three Unforgivable Curses.",
      type = MagicType.NORMAL,
      power = 100,
    },
    new MagicEntry() {
      id = 2,
      name = "Protego",
      prefab = "Protego",
      time = 2,
      push = true,
      exp_max = 5,
      lv_max = 10,
      desc = "The Shield Charm causes minor to moderate jinxes, curses, and " +
          "hexes to rebound upon the attacker.",
      type = MagicType.BATTLE,
      action = new List<MagicStatus> { 
        new ReflectStatus(20, 1),
        new DefendStatus(100, 1),
      },
      battle_time = 1,
    },
    new MagicEntry() {
      id = 3,
      name = "Lumos",
      prefab = "Lumos",
      time = 2.8f,
      push = true,
      exp_max = 5,
      lv_max = 10,
      desc = "Creates a narrow beam of light that shines from the wand's " +
          "tip, like a torch.",
      type = MagicType.NORMAL,
    },
    new MagicEntry() {
      id = 4,
      name = "Stupefy",
      prefab = "Stupefy",
      time = 1,
      push = true,
      exp_max = 5,
      lv_max = 10,
      desc = "Stuns victim. If used too forcefully, it will put the victim " +
          "in an unconscious state.",
      type = MagicType.NORMAL,
      power = 5,
      action = new List<MagicStatus> { 
        new StunStatus(100, 1),
      },
    },
    new MagicEntry() {
      id = 5,
      name = "Accio",
      prefab = "Accio",
      time = 3f,
      exp_max = 5,
      lv_max = 10,
      desc = "This charm summons an object to the caster, potentially over a " +
          "significant distance. It can be used in two ways; either by casting " +
          "the charm and then naming the object desired, or by pointing your " +
          "wand at the desired object during or immediately following the " +
          "incantation to \"pull\" the target toward the caster; in either case, " +
          "the caster must concentrate on the object they wish to summon in order " +
          "for the charm to succeed. " +
          "The caster doesn't necessarily need to know the location of the target " +
          "if they say the name of the object to be summoned, such as when " +
          "Hermione Granger summoned some books from Dumbledore's office simply by " +
          "saying \"Accio Horcrux books!\" while in Gryffindor Tower.",
      type = MagicType.NORMAL,
    },
    new MagicEntry() {
      id = 6,
      name = "Alohomora",
      prefab = "Alohomora",
      time = 3f,
      exp_max = 5,
      lv_max = 10,
      desc = "Used to open and unlock doors; it can unseal doors upon which " +
          "the Locking Spell has been cast, although it is possible to " +
          "bewitch doors to resist the spell.",
      type = MagicType.NORMAL,
    },
    new MagicEntry() {
      id = 7,
      name = "Wingardium Leviosa",
      prefab = "Wingardium Leviosa",
      time = 3.5f,
      push = true,
      exp_max = 5,
      lv_max = 10,
      desc = "Levitates and moves the target; the wand motion is described as " +
          "\"swish and flick\".",
      type = MagicType.NORMAL,
    },
    new MagicEntry() {
      id = 8,
      name = "Incendio",
      prefab = "Incendio",
      time = 3f,
      exp_max = 5,
      lv_max = 10,
      desc = "Produces fire.",
      type = MagicType.NORMAL,
      power = 30,
    },
    new MagicEntry() {
      id = 9,
      name = "Expecto Patronum",
      prefab = "Expecto Patronum",
      time = 3,
      push = true,
      exp_max = 5,
      lv_max = 10,
      desc = "This charm is a defensive spell which will conjure a spirit-like " +
          "incarnation of their positive emotions to defend against dark " +
          "creatures; it can also send messages to other witches or wizards. " +
          "It seems one's Patronus will take the form of something important to " +
          "the caster, and can change when one has undergone a period of " +
          "heightened emotion.",
      type = MagicType.NORMAL,
    },
    new MagicEntry() {
      id = 10,
      name = "Expelliarmus",
      prefab = "Expelliarmus",
      time = 2,
      exp_max = 5,
      lv_max = 10,
      desc = "Causes whatever the victim is holding to fly away, knocks out an " +
          "opponent if used too forcefully. Harry Potter's special spell.",
      type = MagicType.BATTLE,
      action = new List<MagicStatus> { 
        new ExpelStatus(),
      },
      move = true,
    },
    new MagicEntry() {
      id = 11,
      name = "Sectumsempra",
      prefab = "Sectumsempra",
      time = 1,
      exp_max = 5,
      lv_max = 10,
      desc = "A dark spell that creates large, blood-oozing gashes on the " +
          "subject as if said subject had been \"slashed by a sword\". " +
          "Invented by Severus Snape.",
      type = MagicType.BATTLE,
      power = 10,
      move = true,
    },
    new MagicEntry() {
      id = 12,
      name = "Oculus Reparo",
      prefab = "Oculus Reparo",
      time = 2,
      exp_max = 5,
      lv_max = 10,
      desc = "Mends eyeglasses.",
      type = MagicType.NORMAL,
    },
    new MagicEntry() {
      id = 13,
      name = "Bombarda",
      prefab = "Bombarda",
      time = 2,
      exp_max = 5,
      lv_max = 10,
      desc = "Provokes a small explosion.",
      type = MagicType.BATTLE,
      power = 10,
    },
    new MagicEntry() {
      id = 14,
      name = "Aguamenti",
      prefab = "Aguamenti",
      time = 3,
      exp_max = 5,
      lv_max = 10,
      desc = "Produces a fountain or jet of water from the wand tip.",
      type = MagicType.NORMAL,
    },
    new MagicEntry() {
      id = 15,
      name = "Engorgio",
      prefab = "Engorgio",
      time = 3,
      exp_max = 5,
      lv_max = 10,
      desc = "Causes the target to swell in physical size.",
      type = MagicType.NORMAL,
    },
    new MagicEntry() {
      id = 16,
      name = "Petrificus Totalus",
      prefab = "Petrificus Totalus",
      time = 2,
      exp_max = 5,
      lv_max = 10,
      desc = "Used to temporarily bind the victim's body in a position much like " +
          "that of a soldier at attention, the victim will usually fall to " +
          "the ground.",
      type = MagicType.NORMAL,
      action = new List<MagicStatus> { 
        new StunStatus(100, 2),
      },
    },
    new MagicEntry() {
      id = 17,
      name = "Imperio",
      prefab = "Imperio",
      time = 3,
      exp_max = 5,
      lv_max = 10,
      desc = "One of the three \"Unforgivable Curses\". Places the subject in a " +
          "dream-like state, in which he or she is utterly subject to the " +
          "will of the caster. However, those who are strong willed may " +
          "learn to resist it. The use of this curse on another human results " +
          "in capital punishment or life sentence in Azkaban",
      type = MagicType.NORMAL,
    },
    new MagicEntry() {
      id = 18,
      name = "Obliviate",
      prefab = "Obliviate",
      time = 2.5f,
      exp_max = 5,
      lv_max = 10,
      desc = "Used to hide a memory of a particular event.",
      type = MagicType.NORMAL,
    },
    new MagicEntry() {
      id = 19,
      name = "Confringo",
      prefab = "Confringo",
      time = 2,
      exp_max = 5,
      lv_max = 10,
      desc = "Causes anything that the spell comes into contact with to explode, " +
          "and presumably thereafter burst into flame.",
      type = MagicType.BATTLE,
      power = 20,
      move = true,
    },
    new MagicEntry() {
      id = 20,
      name = "Crucio",
      prefab = "Crucio",
      time = 2.3f,
      exp_max = 5,
      lv_max = 10,
      desc = "Inflicts intense pain on the recipient of the curse; the pain is " +
          "described as having hot knives being driven into the victim. It " +
          "cannot be cast successfully by a person who is doing so out of " +
          "pure spite or anger; one must feel a true desire to cause the victim " +
          "pain. If one casts this spell, he or she will receive a life " +
          "sentence in Azkaban prison for it, as with the other two Unforgivable " +
          "Curses.",
      type = MagicType.NORMAL,
      power = 23,
    },
    new MagicEntry() {
      id = 21,
      name = "Reducto",
      prefab = "Reducto",
      time = 2,
      exp_max = 5,
      lv_max = 10,
      desc = "Breaks objects. In stronger usages, disintegrates them.",
      type = MagicType.NORMAL,
      power = 20,
    },
  };

  static MagicDB()
  {
    // ToDictionary throws if two entries share an id. The dictionary is built once, so entries
    // added to db afterwards are found by Get(string) but not by Get(int).
    dict = db.ToDictionary(v => v.id);
  }

  /// <summary>
  /// Returns the entry for id, or null when none has it; for example, Get(22) is null. TryGetValue
  /// keeps a missing id from throwing.
  /// </summary>
  public static MagicEntry Get(int id)
  {
    MagicEntry v;
    if (dict.TryGetValue(id, out v)) {
      return v;
    }
    return null;
  }

  /// <summary>
  /// Case-insensitive name lookup that scans db in list order and returns the first match, or null
  /// if none matches; Get("lumos") returns id 3. The query must not be null, since ToLower is
  /// called on it.
  /// </summary>
  public static MagicEntry Get(string name)
  {
    // Lowers the query once before the loop; each entry's name is lowered again on every
    // comparison.
    name = name.ToLower();
    for (int i=0;i<db.Count;++i) {
      if (db[i].name == null) {
        continue;
      }
      if (db[i].name.ToLower().Equals(name)) {
        return db[i];
      }
    }
    return null;
  }
}
