/// <summary>
/// Holds PlayerProgress results; ToString prints the count, then one tab-indented line per entry,
/// or only the count when the list is empty.
/// </summary>
public class PlayerProgressVO {
	public System.Collections.Generic.List<PlayerProgress> results = new System.Collections.Generic.List<PlayerProgress>();
	
	public override string ToString () {
		string toString = "Total Player Level Progress Known: " + results.Count + "\n";
		for(int i = 0; i < results.Count; i++){
			toString += "\t" + results [i].ToString () + "\n";
		}
		return toString;
	}
	
}
