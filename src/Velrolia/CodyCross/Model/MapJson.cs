/*
 * Turns a map description held in a MiniJSON dictionary into plain objects: a background with
 * width, height and raw texture list, 2D coordinates, the pontilhado strings, and texture layers
 * with positions and a depth. Each nested class reads its own sub-dictionary, so the outer
 * constructor only passes each part down. A missing required key makes the dictionary indexer
 * throw; only mapCreatorVersion, endPosition and texSize are optional.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Velrolia.MiniJSON;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.DataMapper.Repository;
using System;

namespace Velrolia.CodyCross.Model
{
    public class MapJson
    {
        /// <summary>
        /// The JSON constructor keeps textures as unparsed objects; the parameterless one leaves
        /// textures null.
        /// </summary>
        public class Background
        {
            public Size size { get; set; }
            public List<object> textures { get; set; }

            public Background()
            {
                size = new Size();
            }

            public Background(Dictionary<string, object> json)
            {
                size = new Size(json["size"].AsDictionary());
                textures = json["textures"].AsList();
            }
        }
        public class Size
        {
            public int width { get; set; }
            public int height { get; set; }

            public Size() { }

            public Size(int w, int h) {
                width = w;
                height = h;
            }

            public Size(Dictionary<string, object> json)
            {
                width = json["width"].AsInt();
                height = json["height"].AsInt();
            }

            public void SetSize(int w, int h) {
                width = w;
                height = h;
            }
        }

        public class Textura {

            public List<string> names { get; set; }
            public bool parallaxable { get; set; }
            public Vector2 startPosition { get; set; }
            public Vector2 endPosition { get; set; }
            public Vector2 texSize;
            public int zPosition { get; set; }

            public Textura() { }

            /// <summary>
            /// When endPosition or texSize is absent, it keeps the default Vector2, which equals
            /// (0, 0).
            /// </summary>
            public Textura(Dictionary<string, object> json) {
                names = json["names"].AsList().Select(i => i.AsString()).ToList();
                parallaxable = json["parallaxable"].AsBoolean();
                startPosition = GetSerializedVector2("startPosition", json);

                if(json.ContainsKey("endPosition")) {
                    endPosition = GetSerializedVector2("endPosition", json);
                }

                if (json.ContainsKey("texSize")) {
                    texSize = GetSerializedVector2("texSize", json);
                }

                zPosition = json["zPosition"].AsInt();
            }

            /// <summary>
            /// Reads an object with x and y numbers; for example, {x: 3, y: 1.5} becomes Vector2(3,
            /// 1.5).
            /// </summary>
            private Vector2 GetSerializedVector2(String keyName, Dictionary<string, object> json) {
                var vector2Dictionary = json[keyName].AsDictionary();
                return new Vector2(vector2Dictionary["x"].AsFloat(), vector2Dictionary["y"].AsFloat());
            }
        }

        public List<string> pontilhado { get; set; }
        public Background background { get; set; }
        public List<Vector2> coordinates { get; set; }
        public List<Textura> texturas { get; set; }
        public int mapCreatorVersion;

        public MapJson()
        {
            mapCreatorVersion = 2;
            pontilhado = new List<string>();
            background = new Background();
            coordinates = new List<Vector2>();
            texturas = new List<Textura>();
        }

        public MapJson(Dictionary<string, object> json)
        {
            // Parsed data without mapCreatorVersion counts as version 1, while a MapJson built in
            // code starts at 2, so the two cases stay distinguishable.
            mapCreatorVersion = json.ContainsKey("mapCreatorVersion") ? json["mapCreatorVersion"].AsInt() : 1;
            pontilhado = json["pontilhado"].AsList().Select(i => i.AsString()).ToList();
            background = new Background(json["background"].AsDictionary());
            // Each coordinate is an {x, y} object read like Textura's vectors; for example, [{x:
            // 0, y: 5}] gives one Vector2(0, 5).
            coordinates = json["coordinates"].AsList().Select(xy => new Vector2(xy.AsDictionary()["x"].AsFloat(), xy.AsDictionary()["y"].AsFloat())).ToList();
            texturas = json["texturas"].AsList().Select(t => new Textura(t.AsDictionary())).ToList();
        }
    }
}
