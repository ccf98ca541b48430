/*
 * Holds one page: its length, layers, audio effects, tracks, loading screen and narration, plus
 * the settings and result texts for an optional game on the page. A new page gets a fresh GUID,
 * and Copy fills it from another page to duplicate it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Xml
{
    [System.Serializable]
    [XmlRoot("page")]
    public class Page
    {

        public float length = 0f;

        public string guid = "";
        public string name = "";

        public bool hasenddelay = true;

        [XmlArray("layers"), XmlArrayItem("layer")]
        public List<Layer> layers = new List<Layer>();

        [XmlArray("effects"), XmlArrayItem("effect")]
        public List<AudioEffect> effects = new List<AudioEffect>();

		[XmlArray("tracks"), XmlArrayItem("track")]
		public List<Track> tracks = new List<Track>();

        public string loadingscreen = "";
        public string narration = "";

        //Page game data
        public string gametype = "";
        public string gamedata = "";
        public bool gameoverlay = true;

        /// <summary>
        /// These defaults stay in place until the page's game settings replace them.
        /// </summary>
        public string gamedescription = "Game Description!";
        public string gamefxdesc = "";

        public string gameresultgood = "Well done!";
        public string gamefxgood = "";

        public string gameresultokay = "Good work! But you can do better!";
        public string gamefxokay = "";

        public string gameresultbad = "Sorry, try again!";
        public string gamefxbad = "";

        public Page()
        {
            guid = System.Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Copies every field except guid, so the copy keeps its own identity. Layers, tracks and
        /// effects are duplicated through each type's Copy and appended to this page's current
        /// lists instead of replacing them, so on a fresh Page the result mirrors the source, while
        /// on a filled one the items pile up.
        /// </summary>
        public void Copy(Page aPage)
        {
            name = aPage.name;
            length = aPage.length;
            hasenddelay = aPage.hasenddelay;

            foreach (Layer layer in aPage.layers)
            {
                Layer newlayer = new Layer();
                newlayer.Copy(layer);
                layers.Add(newlayer);
            }

            // Track.Copy keeps each track's guid, so the copied tracks share GUIDs with the source
            // page's tracks.
            foreach (Track track in aPage.tracks)
            {
                Track newtrack = new Track();
                newtrack.Copy(track);
                tracks.Add(newtrack);
            }

            foreach (AudioEffect effect in aPage.effects)
            {
                AudioEffect neweffect = new AudioEffect();
                neweffect.Copy(effect);
                effects.Add(neweffect);
            }

            loadingscreen = aPage.loadingscreen;
            narration = aPage.narration;

            //Game data
            gametype = aPage.gametype;
            gamedata = aPage.gamedata;
            gameoverlay = aPage.gameoverlay;

            gamedescription = aPage.gamedescription;
            gamefxdesc = aPage.gamefxdesc;

            gameresultgood = aPage.gameresultgood;
            gamefxgood = aPage.gamefxgood;

            gameresultokay = aPage.gameresultokay;
            gamefxokay = aPage.gamefxokay;

            gameresultbad = aPage.gameresultbad;
            gamefxbad = aPage.gamefxbad;
        }
    }
}
