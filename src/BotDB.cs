/*
 * Holds a fixed table of computer opponents and indexes it twice when the class is first used: by
 * id, and by rank into lists that keep table order. Callers look a bot up by id, take the whole
 * list for a rank, or pick one at random from a rank. The table runs in descending rep, with every
 * entry of a rank sharing one rep value, from 1,000,000 for SSS down to 0 for F. The indexes are
 * built once, so they reflect db only as it stood at that moment.
 */
using System.Collections.Generic;
using System.Linq;

public class BotDB {

	/// <summary>
	/// One opponent; the same instance is referenced by db, dict and dictOrder, so editing its
	/// fields shows through every lookup, though changing rank does not move it to another list.
	/// </summary>
	public class BotEntry {
		public int id;
		public string name;
		public int rep;
		public WizardRank rank;
	}

	/// <summary>
	/// Id to entry, filled by the static constructor; ids 1 through 98 are present with no gaps, so
	/// Get(0) or Get(99) returns null.
	/// </summary>
	private static Dictionary<int, BotEntry> dict;
	/// <summary>
	/// Rank to its entries in db order; a rank with no entries has no key at all rather than an
	/// empty list.
	/// </summary>
	private static Dictionary<WizardRank, List<BotEntry>> dictOrder = new Dictionary<WizardRank, List<BotEntry>>();

	/// <summary>
	/// Rank sizes in this table: SSS 1, SS 2, S 4, AAA 10, AA 11, A 13, BBB 19, BB 9, B 7, C 14, D
	/// 5, E 2, F 1, for 98 entries in all.
	/// </summary>
	public static List<BotEntry> db = new List<BotEntry> () { 
		new BotEntry() { id=1, name="Albus Dumbledore", rep=1000000, rank=WizardRank.SSS},
		new BotEntry() { id=2, name="Voldemort", rep=750000, rank=WizardRank.SS},
		new BotEntry() { id=3, name="Gellert Grindlewald", rep=750000, rank=WizardRank.SS},
		new BotEntry() { id=4, name="Severus Snape", rep=500000, rank=WizardRank.S},
		new BotEntry() { id=5, name="Alastor Mad-Eye Moody", rep=500000, rank=WizardRank.S},
		new BotEntry() { id=6, name="Minerva McGonagall", rep=500000, rank=WizardRank.S},
		new BotEntry() { id=7, name="Lily Potter", rep=500000, rank=WizardRank.S},
		new BotEntry() { id=8, name="Bellatrix Lestrange", rep=100000, rank=WizardRank.AAA},
		new BotEntry() { id=9, name="Kingsley Shacklebolt", rep=100000, rank=WizardRank.AAA},
		new BotEntry() { id=10, name="Filius Flitwick", rep=100000, rank=WizardRank.AAA},
		new BotEntry() { id=11, name="Barty Crouch Jr.", rep=100000, rank=WizardRank.AAA},
		new BotEntry() { id=12, name="Amelia Bones", rep=100000, rank=WizardRank.AAA},
		new BotEntry() { id=13, name="Antonin Dolohov", rep=100000, rank=WizardRank.AAA},
		new BotEntry() { id=14, name="Rufus Scrimgeour", rep=100000, rank=WizardRank.AAA},
		new BotEntry() { id=15, name="The Longbottoms", rep=100000, rank=WizardRank.AAA},
		new BotEntry() { id=16, name="Horace Slughorn", rep=100000, rank=WizardRank.AAA},
		new BotEntry() { id=17, name="Igor Karkaroff", rep=100000, rank=WizardRank.AAA},
		new BotEntry() { id=18, name="Remus Lupin", rep=75000, rank=WizardRank.AA},
		new BotEntry() { id=19, name="Sirius Black", rep=75000, rank=WizardRank.AA},
		new BotEntry() { id=20, name="James Potter", rep=75000, rank=WizardRank.AA},
		new BotEntry() { id=21, name="Regulus Black", rep=75000, rank=WizardRank.AA},
		new BotEntry() { id=22, name="Thorfinn Rowle", rep=75000, rank=WizardRank.AA},
		new BotEntry() { id=23, name="Nymphadora Tonks", rep=75000, rank=WizardRank.AA},
		new BotEntry() { id=24, name="Phineas Nigellus Black", rep=75000, rank=WizardRank.AA},
		new BotEntry() { id=25, name="Barty Crouch Sr.", rep=75000, rank=WizardRank.AA},
		new BotEntry() { id=26, name="Lucius Malfoy", rep=75000, rank=WizardRank.AA},
		new BotEntry() { id=27, name="Narcissa Malfoy", rep=75000, rank=WizardRank.AA},
		new BotEntry() { id=28, name="Molly Weasley", rep=75000, rank=WizardRank.AA},
		new BotEntry() { id=29, name="Hermione Granger", rep=50000, rank=WizardRank.A},
		new BotEntry() { id=30, name="Harry Potter", rep=50000, rank=WizardRank.A},
		new BotEntry() { id=31, name="Peter Pettigrew", rep=50000, rank=WizardRank.A},
		new BotEntry() { id=32, name="Aberforth Dumbledore", rep=50000, rank=WizardRank.A},
		new BotEntry() { id=33, name="Yaxley", rep=50000, rank=WizardRank.A},
		new BotEntry() { id=34, name="Garrick Ollivander", rep=50000, rank=WizardRank.A},
		new BotEntry() { id=35, name="The Alecto Siblings.", rep=50000, rank=WizardRank.A},
		new BotEntry() { id=36, name="Pomona Sprout", rep=50000, rank=WizardRank.A},
		new BotEntry() { id=37, name="Arthur Weasley", rep=50000, rank=WizardRank.A},
		new BotEntry() { id=38, name="Madame Maxime", rep=50000, rank=WizardRank.A},
		new BotEntry() { id=39, name="Avery Sr.", rep=50000, rank=WizardRank.A},
		new BotEntry() { id=40, name="Rodolphus Lestrange", rep=50000, rank=WizardRank.A},
		new BotEntry() { id=41, name="Augustus Rookwood", rep=50000, rank=WizardRank.A},
		new BotEntry() { id=42, name="Cornelius Fudge", rep=10000, rank=WizardRank.BBB},
		new BotEntry() { id=43, name="Dolores Umbridge", rep=10000, rank=WizardRank.BBB},
		new BotEntry() { id=44, name="Pius Thicknesse", rep=10000, rank=WizardRank.BBB},
		new BotEntry() { id=45, name="Madam Pomfrey", rep=10000, rank=WizardRank.BBB},
		new BotEntry() { id=46, name="Bill Weasley", rep=10000, rank=WizardRank.BBB},
		new BotEntry() { id=47, name="Fleur Delaceur", rep=10000, rank=WizardRank.BBB},
		new BotEntry() { id=48, name="Viktor Krum", rep=10000, rank=WizardRank.BBB},
		new BotEntry() { id=49, name="Charlie Weasley", rep=10000, rank=WizardRank.BBB},
		new BotEntry() { id=50, name="The Weasley Twins", rep=10000, rank=WizardRank.BBB},
		new BotEntry() { id=51, name="Draco Malfoy", rep=10000, rank=WizardRank.BBB},
		new BotEntry() { id=52, name="Ron Weasley", rep=10000, rank=WizardRank.BBB},
		new BotEntry() { id=53, name="Fenrir Greyback", rep=10000, rank=WizardRank.BBB},
		new BotEntry() { id=54, name="Percy Weasley", rep=10000, rank=WizardRank.BBB},
		new BotEntry() { id=55, name="Neville Longbottom", rep=10000, rank=WizardRank.BBB},
		new BotEntry() { id=56, name="Gregorovitch", rep=10000, rank=WizardRank.BBB},
		new BotEntry() { id=57, name="Xenophilius Lovegood", rep=10000, rank=WizardRank.BBB},
		new BotEntry() { id=58, name="Sybill Trelawney", rep=10000, rank=WizardRank.BBB},
		new BotEntry() { id=59, name="Quirinus Quirrel", rep=10000, rank=WizardRank.BBB},
		new BotEntry() { id=60, name="Newton Scamander", rep=10000, rank=WizardRank.BBB},
		new BotEntry() { id=61, name="Elphias Doge", rep=7500, rank=WizardRank.BB},
		new BotEntry() { id=62, name="Travers", rep=7500, rank=WizardRank.BB},
		new BotEntry() { id=63, name="Crabbe Sr.", rep=7500, rank=WizardRank.BB},
		new BotEntry() { id=64, name="Goyle Sr.", rep=7500, rank=WizardRank.BB},
		new BotEntry() { id=65, name="Ginny Weasley", rep=7500, rank=WizardRank.BB},
		new BotEntry() { id=66, name="Luna Lovegood", rep=7500, rank=WizardRank.BB},
		new BotEntry() { id=67, name="Rolanda Hooch", rep=7500, rank=WizardRank.BB},
		new BotEntry() { id=68, name="Wilhelmina Grubbly-Plank", rep=7500, rank=WizardRank.BB},
		new BotEntry() { id=69, name="Oliver Wood", rep=7500, rank=WizardRank.BB},
		new BotEntry() { id=70, name="Rabastan Lestrange", rep=5000, rank=WizardRank.B},
		new BotEntry() { id=71, name="Scabior", rep=5000, rank=WizardRank.B},
		new BotEntry() { id=72, name="Andromeda Tonks", rep=5000, rank=WizardRank.B},
		new BotEntry() { id=73, name="Jugson", rep=5000, rank=WizardRank.B},
		new BotEntry() { id=74, name="Ludovic Bagman", rep=5000, rank=WizardRank.B},
		new BotEntry() { id=75, name="Stanley Shunpike", rep=5000, rank=WizardRank.B},
		new BotEntry() { id=76, name="Gibbon", rep=5000, rank=WizardRank.B},
		new BotEntry() { id=77, name="Mafalda Hopkirk", rep=1000, rank=WizardRank.C},
		new BotEntry() { id=78, name="Hagrid", rep=1000, rank=WizardRank.C},
		new BotEntry() { id=79, name="Cho Chang", rep=1000, rank=WizardRank.C},
		new BotEntry() { id=80, name="Dean Thomas", rep=1000, rank=WizardRank.C},
		new BotEntry() { id=81, name="Blaise Zabini", rep=1000, rank=WizardRank.C},
		new BotEntry() { id=82, name="Seamus Finnigan", rep=1000, rank=WizardRank.C},
		new BotEntry() { id=83, name="Ernie Macmillan", rep=1000, rank=WizardRank.C},
		new BotEntry() { id=84, name="Alicia Spinnet", rep=1000, rank=WizardRank.C},
		new BotEntry() { id=85, name="Angelina Johnson", rep=1000, rank=WizardRank.C},
		new BotEntry() { id=86, name="Romilda Vane", rep=1000, rank=WizardRank.C},
		new BotEntry() { id=87, name="Lee Jordan", rep=1000, rank=WizardRank.C},
		new BotEntry() { id=88, name="Katie Bell", rep=1000, rank=WizardRank.C},
		new BotEntry() { id=89, name="Pansy Parkinson", rep=1000, rank=WizardRank.C},
		new BotEntry() { id=90, name="Hannah Abbot", rep=1000, rank=WizardRank.C},
		new BotEntry() { id=91, name="Parvati Pravil", rep=500, rank=WizardRank.D},
		new BotEntry() { id=92, name="Padma Pravil", rep=500, rank=WizardRank.D},
		new BotEntry() { id=93, name="Susan Bones", rep=500, rank=WizardRank.D},
		new BotEntry() { id=94, name="Cormac Mclaggen", rep=500, rank=WizardRank.D},
		new BotEntry() { id=95, name="Colin Creevey", rep=500, rank=WizardRank.D},
		new BotEntry() { id=96, name="Crabbe", rep=250, rank=WizardRank.E},
		new BotEntry() { id=97, name="Goyle", rep=250, rank=WizardRank.E},
		new BotEntry() { id=98, name="Moaning Myrtle", rep=0, rank=WizardRank.F},
	};

	/// <summary>
	/// Static field initializers, including db and dictOrder, run before this body, so both are
	/// ready here. Entries added to or removed from db afterwards are never seen by Get or the rank
	/// lookups.
	/// </summary>
	static BotDB() {
		// ToDictionary throws on a repeated id, so any id added to the table must be unique or the
		// type fails to initialize.
		dict = db.ToDictionary (v => v.id);
		for (int i = 0; i < db.Count; ++i) {
			BotEntry en = db[i];
			List<BotEntry> list;
			// The first entry of each rank creates its list and later ones append, so each list
			// keeps the order of the table.
			if (!dictOrder.TryGetValue(en.rank, out list)) {
				list = new List<BotEntry>();
				dictOrder.Add(en.rank, list);
			}
			list.Add(en);
		}
	}

	/// <summary>
	/// Returns the stored list itself, not a copy, so a caller that changes it alters what every
	/// later call sees; null when the rank has no bots.
	/// </summary>
	public static List<BotEntry> GetByRank(WizardRank rank) {
		List<BotEntry> res;
		if (dictOrder.TryGetValue(rank, out res)) {
			return res;
		}
		return null;
	}

	/// <summary>
	/// Passes on null for a rank with no bots, so callers must check the result.
	/// </summary>
	public static BotEntry GetRandByRank (WizardRank rank) {
		var reps = GetByRank(rank);
		if (reps == null) {
			return null;
		}
		// Random.Range with int bounds excludes the upper one, so every index from 0 to Count-1 is
		// equally likely; for rank E, with two bots, it returns id 96 or 97, and for SSS always id
		// 1.
		return reps [UnityEngine.Random.Range (0, reps.Count)];
	}

	/// <summary>
	/// Returns null for an unknown id rather than throwing.
	/// </summary>
	public static BotEntry Get (int id) {
		BotEntry res;
		if (dict.TryGetValue(id, out res)) {
			return res;
		}
		return null;
	}
}
