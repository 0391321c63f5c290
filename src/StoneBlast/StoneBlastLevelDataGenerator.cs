namespace StoneBlast
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using UnityEngine;
    using LitJson;

    /// <summary>
    /// Editor-time helper that regenerates the level file when its scene starts.
    /// </summary>
    public class DataGenerator : MonoBehaviour
    {
        private void Start()
        {
            StoneBlastLevelDataGenerator generator = new StoneBlastLevelDataGenerator();
            generator.GenerateLevelConfigs();
        }
    }

    /// <summary>
    /// Builds 3500 levels in order: platforms, then obstacles, then towers, then themes. Each later
    /// step fills the platforms made by generatePlatforms.
    /// </summary>
    public class StoneBlastLevelDataGenerator
    {
        private List<LevelBuildConfig> mLevelConfigs;
        private StoneBlastLevelObstacleGenerator mObstacleGenerator;
        private int mTotalLevelCount;

        public StoneBlastLevelDataGenerator()
        {
            this.mTotalLevelCount = 3500;
            this.mLevelConfigs = new List<LevelBuildConfig>();
            this.mObstacleGenerator = new StoneBlastLevelObstacleGenerator();
            // The seed is only the current second, 0 to 59, so only 60 different layouts can be
            // produced.
            UnityEngine.Random.InitState(DateTime.Now.Second);
        }

        public void GenerateLevelConfigs()
        {
            for (int i = 0; i < this.mTotalLevelCount; i++)
            {
                LevelBuildConfig item = new LevelBuildConfig();
                this.mLevelConfigs.Add(item);
            }
            this.generatePlatforms();
            this.generateObstacles();
            this.generateTowers();
            this.generateThemes();
            this.mWriteConfigToFile();
        }

        private void mWriteConfigToFile()
        {
            GeneratedLevelConfigStrings strings = new GeneratedLevelConfigStrings();
            strings.level_configs = new List<string>();
            foreach (LevelBuildConfig config in this.mLevelConfigs)
            {
                strings.level_configs.Add(config.ToString());
            }
            // One level string per line, so level n stands on line n + 3 where the loader reads it.
            JsonWriter json = new JsonWriter();
            json.PrettyPrint = true;
            JsonMapper.ToJson(strings, json);
            string str = json.ToString().TrimStart();
            string path = Application.dataPath + "/Scripts/GameData/Resources/stone_blast_generated_level_config.json";
            FileInfo fileInfo = new FileInfo(path);
            StreamWriter writer = fileInfo.CreateText();
            writer.WriteLine(str);
            writer.Close();
            writer.Dispose();
        }

        private void generatePlatforms()
        {
            TextAsset asset = Resources.Load("DataGeneration/stone_blast_platform_generation_config") as TextAsset;
            JsonData data = JsonMapper.ToObject<JsonData>(asset.text);

            // Keys are 1-based inclusive level ranges like "1-10", turned into indices 0..9.
            // Levels not covered by any key get no platforms.
            foreach (string key in data.Keys)
            {
                string levelRngIndex = key.ToString();
                string[] strArray = levelRngIndex.Split(new char[] { '-' });
                int num = Convert.ToInt32(strArray[0]);
                int num2 = Convert.ToInt32(strArray[1]);
                for (int i = num - 1; i < num2; i++)
                {
                    this.populatePlatformData(i, data[levelRngIndex].ToString());
                }
            }
        }

        private void generateObstacles()
        {
            // Shared pool of patterns; each layer takes one out, and the pool refills once it is
            // empty.
            List<int> list = this.allMovingPatternList();
            for (int i = 0; i < this.mTotalLevelCount; i++)
            {
                LevelBuildConfig config = this.mLevelConfigs[i];
                foreach (LevelPlatformConfig config2 in config.platforms)
                {
                    int obstacleLayersCount = this.getObstacleLayersCount(i);
                    int obstaclesCount = this.getObstaclesCount(i);
                    if (obstacleLayersCount == 1)
                    {
                        obstaclesCount = Math.Min(obstaclesCount, this.mObstacleGenerator.maxObstacleCountInSingleLayer);
                    }
                    config2.obstacles = this.mObstacleGenerator.generateObstacles(i, obstacleLayersCount, obstaclesCount);
                    config2.circleCount = obstacleLayersCount;
                    // For the first 80 levels, every obstacle on a platform uses pattern i%40, so
                    // levels 0..39 and 40..79 use the same patterns in the same order.
                    if ((i >= 0) && (i < 80))
                    {
                        foreach (ObstacleConfig config3 in config2.obstacles)
                        {
                            config3.moving_pattern = i % StoneBlastObstaclePatterns.k_TotalPatternCount;
                        }
                    }
                    else
                    {
                        List<int> list2 = new List<int>();
                        for (int j = 0; j < obstacleLayersCount; j++)
                        {
                            list2.Add(this.takeRandomMovingPatternOut(list));
                        }
                        foreach (ObstacleConfig config4 in config2.obstacles)
                        {
                            // layerIndex must be below the number of layers, and every obstacle in
                            // a layer shares that layer's pattern.
                            config4.moving_pattern = list2[config4.layerIndex];
                        }
                    }
                }

            }
        }

        private int getObstacleLayersCount(int levelIndex)
        {
            if ((levelIndex >= 0) && (levelIndex < 80))
            {
                return 1;
            }
            // Random.Range for ints excludes the upper bound, so this gives 1 or 2 layers.
            int num = UnityEngine.Random.Range(1, 3);

            return num;
        }

        private int getObstaclesCount(int levelIndex)
        {
            if ((levelIndex >= 0) && (levelIndex < 10))
            {
                return 1;
            }
            if ((levelIndex >= 10) && (levelIndex < 50))
            {
                return UnityEngine.Random.Range(1, 3);
            }
            if ((levelIndex >= 50) && (levelIndex < 80))
            {
                return UnityEngine.Random.Range(2, 4);
            }
            if ((levelIndex >= 80) && (levelIndex < 120))
            {
                return 2;
            }
            if ((levelIndex >= 120) && (levelIndex < 200))
            {
                return 3;
            }
            if ((levelIndex >= 200) && (levelIndex < 320))
            {
                return 4;
            }
            // From level 320 on, the count is 2 to 6.
            return UnityEngine.Random.Range(2, 7);
        }

        private void generateTowers()
        {
            TextAsset asset = Resources.Load("DataGeneration/stone_tower_possible_combination_config") as TextAsset;
            List<List<int>> combinations = JsonMapper.ToObject<TowerCombinationConfig>(asset.text).combinations;
            int count = combinations[0].Count;
            this.generateFirst30LevelTower(combinations);
            HashSet<int> set = new HashSet<int>();
            for (int i = 30; i < this.mTotalLevelCount; i++)
            {
                // Pairs of model and shape are not repeated within each block of 30 levels.
                if (set.Count >= 30)
                {
                    set.Clear();
                }
                int num2 = 0;
                int num3 = 0;
                while (true)
                {
                    // Only models 0 to 27 are picked. If a model has no allowed shape, or every
                    // pair is already used, the loop tries again; it would never end if no unused
                    // pair could be picked.
                    num2 = UnityEngine.Random.Range(0, 28);
                    List<int> list2 = this.availableShapeIndexForModel(num2, combinations);
                    if (list2.Count > 0)
                    {
                        num3 = list2[UnityEngine.Random.Range(0, list2.Count)];
                        // Encodes the pair as one key, using the width of the combination rows so
                        // that different pairs never share a key.
                        int item = (num2 * count) + num3;
                        if (!set.Contains(item))
                        {
                            set.Add(item);
                            break;
                        }
                    }
                }
                LevelBuildConfig config = this.mLevelConfigs[i];
                foreach (LevelPlatformConfig config2 in config.platforms)
                {
                    // All platforms in a level share one tower model and one shape.
                    config2.tower.model_pattern = num2;
                    config2.tower.shape_pattern = num3;
                }
            }
        }

        private void generateFirst30LevelTower(List<List<int>> combinations)
        {
            int count = combinations[0].Count;
            // The first 30 levels pick only from models 16 to 28, with no repeated pair among
            // them.
            List<int> otherModelIndex = this.BuildeIndexList(16, 28);
            HashSet<int> set2 = new HashSet<int>();
            for (int i = 0; i < 30; i++)
            {
                int num3 = 0;
                int num4 = 0;
                while (true)
                {
                    int index = UnityEngine.Random.Range(0, otherModelIndex.Count);
                    num3 = otherModelIndex[index];
                    List<int> list2 = this.availableShapeIndexForModel(num3, combinations);
                    if (list2.Count > 0)
                    {
                        num4 = list2[UnityEngine.Random.Range(0, list2.Count)];
                        int item = (num3 * count) + num4;
                        if (!set2.Contains(item))
                        {
                            set2.Add(item);
                            break;
                        }
                    }
                }
                LevelBuildConfig config = this.mLevelConfigs[i];
                foreach (LevelPlatformConfig config2 in config.platforms)
                {
                    config2.tower.model_pattern = num3;
                    config2.tower.shape_pattern = num4;
                }
            }
        }

        private void generateThemes()
        {
            for (int i = 0; i < this.mTotalLevelCount; i++)
            {
                LevelBuildConfig config = this.mLevelConfigs[i];
                // The theme index is the level index. GetTheme wraps it around the loaded themes.
                config.theme = i;
            }
        }

        private int takeRandomMovingPatternOut(List<int> layerPatterns)
        {
            if (layerPatterns.Count == 0)
            {
                layerPatterns.AddRange(this.allMovingPatternList());
            }
            int index = UnityEngine.Random.Range(0, layerPatterns.Count);
            int num2 = layerPatterns[index];
            layerPatterns.RemoveAt(index);
            return num2;
        }

        private List<int> allMovingPatternList()
        {
            List<int> list = new List<int>();
            for (int i = 0; i < StoneBlastObstaclePatterns.k_TotalPatternCount; i++)
            {
                list.Add(i);
            }
            return list;
        }

        /// <summary>
        /// Config is "counts#weights#min,max height". A roll of 0..100 is checked against the
        /// running total of the weights. If no weight is reached, the level has 2 platforms.
        /// </summary>
        private void populatePlatformData(int levelIndex, string configString)
        {
            string[] strArray = configString.Split(new char[] { '#' });
            List<int> list = new List<int>();
            foreach (string str in strArray[0].Split(new char[] { ',' }))
            {
                list.Add(Convert.ToInt32(str));
            }
            List<int> list2 = new List<int>();
            foreach (string str2 in strArray[1].Split(new char[] { ',' }))
            {
                list2.Add(Convert.ToInt32(str2));
            }
            List<int> list3 = new List<int>();
            //height limit
            foreach (string str3 in strArray[2].Split(new char[] { ',' }))
            {
                list3.Add(Convert.ToInt32(str3));
            }
            LevelBuildConfig config = this.mLevelConfigs[levelIndex];
            int item = UnityEngine.Random.Range(0, 0x65);
            int num = 2;
            int num2 = 0;
            for (int i = 0; i < list2.Count; i++)
            {
                num2 += list2[i];
                if (item <= num2)
                {
                    num = list[i];
                    UnityEngine.Debug.Log("platform count " + num);
                    break;
                }
            }
            for (int j = 0; j < num; j++)
            {
                LevelPlatformConfig item2 = new LevelPlatformConfig();
                // Both height bounds are inclusive. The cloud group index is 0 to 3, so at least 4
                // cloud groups must exist.
                int num5 = UnityEngine.Random.Range(list3[0], list3[1] + 1);
                int num6 = UnityEngine.Random.Range(0, 4);
                item2.cloudCount = num6;
                item2.tower.height = num5;
                config.platforms.Add(item2);
            }
        }

        private List<int> BuildeIndexList(int from, int to)
        {
            List<int> list = new List<int>();
            for (int i = from; i <= to; i++)
            {
                list.Add(i);
            }
            return list;
        }

        /// <summary>
        /// Returns the shape indices marked 1 in the model's row of the combination table.
        /// </summary>
        private List<int> availableShapeIndexForModel(int modelIndex, List<List<int>> combinations)
        {
            List<int> list = new List<int>();
            List<int> list2 = combinations[modelIndex];
            for (int i = 0; i < list2.Count; i++)
            {
                if (list2[i] == 1)
                {
                    list.Add(i);
                }
            }
            return list;
        }

        public class TowerCombinationConfig
        {
            public List<List<int>> combinations;
        }
    }
}
