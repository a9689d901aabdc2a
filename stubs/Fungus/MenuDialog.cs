// Stand-in for Fungus's MenuDialog: keeps the options added; choosing one clears and hides the menu and runs its block next frame.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Fungus
{
    public class MenuDialog : MonoBehaviour
    {
        public class Option
        {
            public string text;
            public bool interactable, hidden;
            public Block targetBlock;
        }
        public readonly List<Option> Options = new List<Option>();

        public void SetActive(bool state) { gameObject.SetActive(state); }

        public void Clear()
        {
            StopAllCoroutines();
            Options.Clear();
        }

        public bool AddOption(string text, bool interactable, bool hideOption, Block targetBlock)
        {
            Options.Add(new Option { text = text, interactable = interactable, hidden = hideOption, targetBlock = targetBlock });
            return true;
        }

        // The player's click on option `index` (counting hidden ones); false if it cannot be clicked.
        public bool Choose(int index)
        {
            if (!gameObject.activeInHierarchy || index < 0 || index >= Options.Count) return false;
            Option option = Options[index];
            if (option.hidden || !option.interactable) return false;
            Clear();
            if (option.targetBlock != null)
            {
                gameObject.SetActive(false);
                option.targetBlock.GetFlowchart().StartCoroutine(CallBlock(option.targetBlock));
            }
            return true;
        }

        IEnumerator CallBlock(Block block)
        {
            yield return new WaitForEndOfFrame();
            block.StartExecution();
        }
    }
}
