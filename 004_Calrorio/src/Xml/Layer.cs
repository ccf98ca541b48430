using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace Xml
{
    /// <summary>
    /// One layer of a page: its geometry, type (Calrorio.Layer.LayerType), start state, how it is
    /// interacted with (Calrorio.Layer.InteractType), its resource guids, settings as variables,
    /// actions, animations and, for text, the highlight timers. The fields after texttimers are
    /// the older fixed settings that each layer copies into variables on load when it has none.
    /// </summary>
    [System.Serializable]
    [XmlRoot("layer")]
    public class Layer
    {
        public string guid = "";
        public string name = "";
        public int index = 0;
        public int type = 0;

        public Vector3 position = Vector3.zero;
        public float rotation = 0f;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 size = new Vector2(100f, 100f);
        public Vector3 scale = Vector3.one;

        public bool startactive = true;
        public int interacttype = 0;
        public int interactlimit = 0;
        public string target = "";

        [XmlArray("resources"), XmlArrayItem("resource")]
        public List<string> resources = new List<string>();

        [XmlArray("variables"), XmlArrayItem("variable")]
        public List<Variable> variables = new List<Variable>();

        [XmlArray("actions"), XmlArrayItem("action")]
        public List<LayerAction> actions = new List<LayerAction>();

        [XmlArray("animations"), XmlArrayItem("animation")]
        public List<LayerAnimation> animations = new List<LayerAnimation>();

        [XmlArray("texttimers"), XmlArrayItem("timer")]
        public List<TextHighlight> texttimers = new List<TextHighlight>();

        // Older fixed settings.
        public Color color = Color.white;
        public Color highlightcolor = Color.yellow;
        public string text = "";
        public string textfont = "";
        public float fontsize = 40f;
        public int fontstyle = 0;
        public int textalignment = 0;
        public float linespacing = 1f;
        public int textbackgroundint = 0;
        public Color textbackgroundcolor = Color.clear;
        public int textbackgroundborder = 0;
        public bool videoloop = false;
        public bool autoplay = false;

        public Layer()
        {
            guid = System.Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Same rules as Resource.HasVariable.
        /// </summary>
        public bool HasVariable(string aName)
        {
            return variables.Exists(v => v.name == aName);
        }

        /// <summary>
        /// Never returns null: as in Resource.GetVariable, a missing name is created and appended.
        /// </summary>
        public Variable GetVariable(string aName)
        {
            Variable var = variables.Find(v => v.name == aName);
            return var ?? CreateVariable(aName);
        }

        public Variable CreateVariable(string aName)
        {
            Variable var = new Variable();
            var.name = aName;
            variables.Add(var);
            return var;
        }

        public T GetVariable<T>(string aName)
        {
            return GetVariable(aName).Get<T>();
        }

        /// <summary>
        /// Stores aValue as given, without the tab escaping of Variable.Set.
        /// </summary>
        public void SetVariable(string aName, string aValue)
        {
            GetVariable(aName).value = aValue;
        }

        public void SetVariable<T>(string aName, T aValue)
        {
            GetVariable(aName).Set(aValue);
        }

        /// <summary>
        /// Deep copy that keeps the guids of the layer and of what it holds.
        /// </summary>
        public void Copy(Layer aLayer)
        {
            guid = aLayer.guid; name = aLayer.name; index = aLayer.index; type = aLayer.type;
            position = aLayer.position; rotation = aLayer.rotation; pivot = aLayer.pivot; size = aLayer.size; scale = aLayer.scale;
            startactive = aLayer.startactive; interacttype = aLayer.interacttype; interactlimit = aLayer.interactlimit; target = aLayer.target;
            resources = new List<string>(aLayer.resources);
            variables = aLayer.variables.ConvertAll(v => { Variable n = new Variable(); n.Copy(v); return n; });
            actions = aLayer.actions.ConvertAll(a => { LayerAction n = new LayerAction(); n.Copy(a); return n; });
            animations = aLayer.animations.ConvertAll(a => { LayerAnimation n = new LayerAnimation(); n.Copy(a); return n; });
            texttimers = aLayer.texttimers.ConvertAll(t => { TextHighlight n = new TextHighlight(); n.Copy(t); return n; });
            color = aLayer.color; highlightcolor = aLayer.highlightcolor; text = aLayer.text; textfont = aLayer.textfont;
            fontsize = aLayer.fontsize; fontstyle = aLayer.fontstyle; textalignment = aLayer.textalignment; linespacing = aLayer.linespacing;
            textbackgroundint = aLayer.textbackgroundint; textbackgroundcolor = aLayer.textbackgroundcolor; textbackgroundborder = aLayer.textbackgroundborder;
            videoloop = aLayer.videoloop; autoplay = aLayer.autoplay;
        }
    }
}
