/*
 * Supplies level data from a text asset that holds one quoted config string per line. Configs are
 * read into mConfigs in batches keyed by level. On first request each one is parsed into build
 * data and cached in mLevelDatas, so later requests skip parsing. Play data is built fresh on each
 * call, and loadCloudConfigs separately parses the cloud generation JSON into cloudConfig.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace StoneBlast
{
    public class GeneratedLevelConfigStrings
    {
        public List<string> level_configs;
    }

    public class StoneBlastDataManager : Singleton<StoneBlastDataManager>
    {
        Dictionary<int, StoneBlastLevelBuildData> mLevelDatas = new Dictionary<int, StoneBlastLevelBuildData>();
        private Dictionary<int, string> mConfigs = new Dictionary<int, string>();
        private List<LevelBuildConfig> mLevelConfigs;

        private StoneBlastLevelPlayDataBuilder mLevelPlayDataBuilder;
        private StoneBlastLevelDataBuilder mLevelBuildDataBuilder;
        public StoneBlastCloudConfigModel cloudConfig;
 private UnityEngine.TextAsset configAsset;

        public StoneBlastDataManager()
        {
            mLevelPlayDataBuilder = new StoneBlastLevelPlayDataBuilder();
            mLevelBuildDataBuilder = new StoneBlastLevelDataBuilder();
        }

        public void LoadGameData(int levelIndex)
        {
            loadConfigs(levelIndex, 15);
        }

        public StoneBlastLevelBuildData GetLevelData(int level)
        {
            if (mLevelDatas.ContainsKey(level))
            {
                return mLevelDatas[level];
            }
            // A level outside every loaded batch triggers a batch of 10 starting at that level. If
            // the asset has too few lines, the key stays absent and the indexer below throws.
            if (!mConfigs.ContainsKey(level))
            {
                loadConfigs(level, 10);

            }
            string config = mConfigs[level];
            Debug.Log("get config  string " + config);
            var levelConfig = LevelBuildConfig.FromString(config);
            var buildData = mLevelBuildDataBuilder.ConvertFrom(levelConfig);
            mLevelDatas[level] = buildData;
            return mLevelDatas[level];
        }

        public StoneBlastLevelPlayData GetLevelPlayData(int level)
        {
            return mLevelPlayDataBuilder.BuildLevelPlayData(level);
        }

        private void loadConfigs(int startGameIndex, int count)
        {
            if (configAsset == null)
            {
            	configAsset = Resources.Load<TextAsset>("stone_blast_generated_level_config");
        	}
            int lastSkipLineCount = 3;
            var startFrom = startGameIndex + lastSkipLineCount;
            var lastLine = startFrom + count;
            var readConfigs = new Dictionary<int, string>();
            int configIndex = startGameIndex;

            using (var stream = new StreamReader(new MemoryStream(configAsset.bytes)))
            {
                string configString = string.Empty;
                // The loop also stops at the end of the stream, when ReadLine returns null.
                for (int lineIndex = 1; configString != null && lineIndex <= lastLine; lineIndex++)
                {
                    configString = stream.ReadLine();
                    if (configString != null && lineIndex >= startFrom)
                    {

                        // Strips surrounding spaces, quotes and commas so only the inner config
                        // string remains.
                        var cleaned = configString.Trim(new char[] { ' ', '"', ',' });
                        readConfigs[configIndex] = cleaned;
                        configIndex++;
                    }
                }

                // Merging overwrites any keys that were already loaded with the same lines.
                foreach (var key in readConfigs.Keys)
                {
                    mConfigs[key] = readConfigs[key];
                }
            }
        }


        public void loadCloudConfigs(){        	
            var cloudAsset = Resources.Load<TextAsset>("DataGeneration/stone_blast_cloud_generation_config");
            cloudConfig = JsonMapper.ToObject<StoneBlastCloudConfigModel>(cloudAsset.text);
            // Reads the first cloud of the first group, so the JSON must contain at least one of
            // each.
            Debug.Log(cloudConfig.Groups[0].Clouds[0].CloudId);
        }
    }
}
