// Stand-in for Fungus's Flowchart and Block: typed variables, and named empty blocks (made on first use) that count their executions.
using System.Collections.Generic;
using UnityEngine;

namespace Fungus
{
    public class Block
    {
        public readonly Flowchart flowchart;
        public readonly string BlockName;
        // How many times the block has started; blocks are scene content, so they do nothing more.
        public int ExecutionCount;

        public Block(Flowchart flowchart, string blockName) { this.flowchart = flowchart; BlockName = blockName; }
        public Flowchart GetFlowchart() { return flowchart; }
        public void StartExecution() { ExecutionCount++; }
    }

    public class Flowchart : MonoBehaviour
    {
        readonly Dictionary<string, Block> blocks = new Dictionary<string, Block>();
        readonly Dictionary<string, object> variables = new Dictionary<string, object>();

        public Block FindBlock(string blockName)
        {
            Block block;
            if (!blocks.TryGetValue(blockName, out block)) blocks[blockName] = block = new Block(this, blockName);
            return block;
        }

        // Blocks run as coroutines of the flowchart, so nothing starts on an inactive object.
        public bool ExecuteBlock(string blockName)
        {
            Block block = FindBlock(blockName);
            if (gameObject.activeInHierarchy) block.StartExecution();
            else Debug.LogError("ExecuteBlock on inactive flowchart " + name);
            return true;
        }

        T GetVariable<T>(string key)
        {
            object v;
            return variables.TryGetValue(key, out v) && v is T ? (T)v : default(T);
        }

        public bool GetBooleanVariable(string key) { return GetVariable<bool>(key); }
        public void SetBooleanVariable(string key, bool value) { variables[key] = value; }
        public int GetIntegerVariable(string key) { return GetVariable<int>(key); }
        public void SetIntegerVariable(string key, int value) { variables[key] = value; }
        public string GetStringVariable(string key) { return GetVariable<string>(key) ?? ""; }
        public void SetStringVariable(string key, string value) { variables[key] = value; }
    }
}
