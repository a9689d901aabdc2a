// Stand-in for Fungus's Writer and DialogInput (the project's modified Fungus): pause and click settings kept as state.
using UnityEngine;

namespace Fungus
{
    public enum ClickMode { Disabled, ClickAnywhere, ClickOnDialog }

    public class Writer : MonoBehaviour
    {
        public bool Paused;
    }

    public class DialogInput : MonoBehaviour
    {
        public ClickMode clickMode = ClickMode.ClickAnywhere;
        // Set when a click is taken as a dialogue click.
        public bool dialogClickedFlag;

        public void SetDialogClickedFlagIgnoreMode() { dialogClickedFlag = true; }
    }
}
