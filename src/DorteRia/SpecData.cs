/*
 * Groups the game's spec sections, each exposed through a read-only property. ParseData builds the
 * script, furniture and jewel shop sections, and the script section needs user data. The option
 * section is built only by ParseOptionSpecData, which has to run before anything reads
 * optionSpecData, such as new-profile setup. The jewel shop section is only constructed, never
 * parsed.
 */
using UnityEngine;

namespace DorteRia {
    public class SpecData {

        private OptionSpecData _optionSpecData;
        private ScriptSpecData _scriptSpecData;
		private FurnitureSpecData _furnitureSpecData;
        private JewelShopSpecData _jewelShopSpecData;

        public SpecData(){}
        public void ParseData() {
            ParseScriptSpecData();
			ParseFurnitureSpecData();
            ParseJewelShopSpecData();
        }

		private void ParseFurnitureSpecData(){
			_furnitureSpecData = new FurnitureSpecData();
			_furnitureSpecData.ParseData();
		}

		public FurnitureSpecData furnitureSpecData{
			get { return _furnitureSpecData;}
		}
        private void ParseScriptSpecData() {
            _scriptSpecData = new ScriptSpecData();
            _scriptSpecData.ParseData();
        }
        public ScriptSpecData scriptSpecData{
            get { return _scriptSpecData;}
        }
        public void ParseOptionSpecData() {
            _optionSpecData = new OptionSpecData();
            _optionSpecData.ParseData();
        }
        public OptionSpecData optionSpecData{
            get { return _optionSpecData;}
        }
        public void ParseJewelShopSpecData(){
            _jewelShopSpecData = new JewelShopSpecData();
        }
        public JewelShopSpecData jewelShopSpecData{
            get { return _jewelShopSpecData;}
        }
    }
}
