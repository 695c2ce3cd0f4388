/*
 * Fixed wand list with lookup by id. The static constructor indexes db once, so duplicate ids make
 * ToDictionary throw and entries added later are not found. Get returns null for unknown ids.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class WandDB {
	public	class	WandEntry {
		public	int					id;
		public	string				name;
	}

	static Dictionary<int, WandEntry> dict;
	public	static List<WandEntry> db	=	new List<WandEntry>{
		new WandEntry { id = 1, name = "Wand1" },
		new WandEntry { id = 2, name = "Wand2" },
		new WandEntry { id = 3, name = "Wand3" }
	};

	static WandDB () {
		dict	=	db.ToDictionary( v => v.id );
	}
	public static WandDB.WandEntry Get( int id ) {
		WandDB.WandEntry entry;
		if ( dict.TryGetValue( id, out entry ) ) {
			return	entry;
		}
		return null;
	}
}
