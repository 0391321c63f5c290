/*
 * Loads tower building tables from the YAML resource stone_blast_tower_pattern and answers lookups
 * by pattern number. Only the top-level keys models and shapes are read, each mapping numeric
 * string keys to encoded strings. Model entries list comma-separated model ids. Shape entries hold
 * per-stone scales, per-stone rotation steps and a center offset, separated by '#'. Each lookup
 * wraps the pattern number modulo the table size and then looks it up by key, so the keys must run
 * from 0 to size - 1 without gaps.
 */
namespace StoneBlast
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using UnityEngine;
    using YamlDotNet.Serialization;

    public class StoneBlastLevelTowerBuildPatterns
    {
        private Dictionary<int, List<int>> mModelRotations;
        private Dictionary<int, List<float>> mModelScales;
        private Dictionary<int, List<string>> mModelIds;
        private Dictionary<int, UnityEngine.Vector2> mOffsets;

        public StoneBlastLevelTowerBuildPatterns()
        {
            this.mModelIds = new Dictionary<int, List<string>>();
            this.mModelScales = new Dictionary<int, List<float>>();
            this.mModelRotations = new Dictionary<int, List<int>>();
            this.mOffsets = new Dictionary<int, UnityEngine.Vector2>();
            // Tables are filled during construction, so lookups work as soon as the object exists.
            this.mLoadData();
        }

        private void mLoadData()
        {
            TextAsset asset = Resources.Load("stone_blast_tower_pattern") as TextAsset;
            Deserializer deserializer = new Deserializer();
            foreach (KeyValuePair<string, Dictionary<string, string>> pair in deserializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(asset.text))
            {
                if (pair.Key == "models")
                {
                    this.mParseModels(pair.Value);
                    continue;
                }
                if (pair.Key == "shapes")
                {
                    this.mParseShapes(pair.Value);
                }
            }
        }

        private void mParseModels(Dictionary<string, string> models)
        {
            foreach (KeyValuePair<string, string> pair in models)
            {
                int key = Convert.ToInt32(pair.Key);
                char[] separator = new char[] { ',' };
                this.mModelIds[key] = new List<string>(pair.Value.Split(separator));
            }
        }

        private void mParseShapes(Dictionary<string, string> shapes)
        {
            foreach (KeyValuePair<string, string> pair in shapes)
            {
                // Example: "1,0.8#0,15#0.5,0" gives scales [1, 0.8], rotation steps [0, 15] and
                // offset (0.5, 0). Numbers are parsed with the invariant culture, so '.' is the
                // decimal mark on any locale.
                string[] parts = pair.Value.Split(new char[] { '#' });
                int key = Convert.ToInt32(pair.Key);
                string scalesString = parts[0];
                char[] separator = new char[] { ',' };
                List<float> scales = new List<float>();
                foreach (string scale in scalesString.Split(separator))
                {
                    scales.Add(Convert.ToSingle(scale, CultureInfo.InvariantCulture));
                }
                this.mModelScales[key] = scales;
                string rotationsString = parts[1];
                List<int> rotations = new List<int>();
                foreach (string rotation in rotationsString.Split(separator))
                {
                    rotations.Add(Convert.ToInt32(rotation));
                }
                this.mModelRotations[key] = rotations;
                // x and y are the first two comma-separated numbers of the third part.
                string[] offset = parts[2].Split(separator);
                float x = Convert.ToSingle(offset[0], CultureInfo.InvariantCulture);
                float y = Convert.ToSingle(offset[1], CultureInfo.InvariantCulture);
                this.mOffsets[key] = new UnityEngine.Vector2(x, y);
            }
        }

        public List<string> ModelIds(int modelPattern)
        {
            // With 5 model entries, pattern 7 reads entry 2; an empty table returns null.
            if ((this.mModelIds != null) && (this.mModelIds.Count > 0))
            {
                return this.mModelIds[modelPattern % this.mModelIds.Count];
            }
            return null;
        }

        public UnityEngine.Vector2 Offset(int shapePattern)
        {
            // Unlike the list lookups, an empty table gives Vector2.zero instead of null.
            if ((this.mOffsets != null) && (this.mOffsets.Count > 0))
            {
                return this.mOffsets[shapePattern % this.mOffsets.Count];
            }
            return UnityEngine.Vector2.zero;
        }

        /// <summary>
        /// Scales and rotations are both keyed by the shape pattern, so one shape fixes them
        /// together.
        /// </summary>
        public List<float> ModelScales(int shapePattern)
        {
            if ((this.mModelScales != null) && (this.mModelScales.Count > 0))
            {
                return this.mModelScales[shapePattern % this.mModelScales.Count];
            }
            return null;
        }

        public List<int> Rotations(int shapePattern)
        {
            if ((this.mModelRotations != null) && (this.mModelRotations.Count > 0))
            {
                return this.mModelRotations[shapePattern % this.mModelRotations.Count];
            }
            return null;
        }
    }
}
