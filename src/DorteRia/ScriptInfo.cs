/*
 * Holds one dialogue line copied from a script table row, with scripttype taken as range % 100 and
 * literal backslash-n pairs turned into line breaks.
 */
using UnityEngine;

namespace DorteRia {
	public class ScriptInfo {

		public int id;
		public int scripttype;
		public string resource_name;
		public string action;
		public string name;
		public string script;

		public ScriptInfo() {}



		public void ParseAllScript(Table_scriptRow row){
			id = row.id;
            scripttype = row.range % 100;
            resource_name = row.actor;
			action = row.action;
			name = row.name;
            script = row.script_en.Replace("\\n","\n");
        }
		
		
	}
}
