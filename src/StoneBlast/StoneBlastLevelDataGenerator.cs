/*
 * Generates the full level list offline and saves it as a JSON resource; DataGenerator runs the
 * job from Start. GenerateLevelConfigs creates 3500 empty LevelBuildConfig entries and fills them
 * in a fixed order: platforms and tower heights from level-range rules, obstacle counts and moving
 * patterns, tower model and shape pairs, then theme numbers. Every step after the first loops over
 * the platforms that the first one created, so the order matters. Each config is flattened with
 * ToString into one string per level. Random choices come from UnityEngine.Random, seeded with the
 * seconds field of the current time.
 */
namespace StoneBlast
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using UnityEngine;
    using LitJson;

    public class DataGenerator : MonoBehaviour
    {
        private void Start()
        {
            StoneBlastLevelDataGenerator generator = new StoneBlastLevelDataGenerator();
            generator.GenerateLevelConfigs();
        }
    }

    public class StoneBlastLevelDataGenerator
    {
        /// <summary>
        /// Index i holds level i + 1, matching the firstLevel - 1 offset in generatePlatforms.
        /// </summary>
        private List<LevelBuildConfig> mLevelConfigs;
        private StoneBlastLevelObstacleGenerator mObstacleGenerator;
        private int mTotalLevelCount;

        public StoneBlastLevelDataGenerator()
        {
            this.mTotalLevelCount = 3500;
            this.mLevelConfigs = new List<LevelBuildConfig>();
            this.mObstacleGenerator = new StoneBlastLevelObstacleGenerator();
            // DateTime.Now.Second is 0 to 59, so a run can start from only 60 seeds.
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

        /// <summary>
        /// Writes the pretty-printed JSON of all level strings to Scripts/GameData/Resources under
        /// Application.dataPath; FileInfo.CreateText overwrites any existing file.
        /// </summary>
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

        /// <summary>
        /// Each key names an inclusive range of 1-based levels, so "1-20" covers indices 0 to 19,
        /// and its value string is applied to every level in it. populatePlatformData appends, so a
        /// level named by two keys gets platforms from both. A level named by none keeps an empty
        /// list that the obstacle and tower steps pass over.
        /// </summary>
        private void generatePlatforms()
        {
            TextAsset asset = Resources.Load("DataGeneration/stone_blast_platform_generation_config") as TextAsset;
            JsonData data = JsonMapper.ToObject<JsonData>(asset.text);

            foreach (string key in data.Keys)
            {
                string levelRange = key.ToString();
                string[] bounds = levelRange.Split(new char[] { '-' });
                int firstLevel = Convert.ToInt32(bounds[0]);
                int lastLevel = Convert.ToInt32(bounds[1]);
                for (int i = firstLevel - 1; i < lastLevel; i++)
                {
                    this.populatePlatformData(i, data[levelRange].ToString());
                }
            }
        }

        /// <summary>
        /// Layer and obstacle counts are drawn again for each platform, not once per level.
        /// movingPatterns is created once and shared by all levels, so layer patterns are dealt
        /// from one pool across the whole run.
        /// </summary>
        private void generateObstacles()
        {
            List<int> movingPatterns = this.allMovingPatternList();
            for (int i = 0; i < this.mTotalLevelCount; i++)
            {
                LevelBuildConfig levelConfig = this.mLevelConfigs[i];
                foreach (LevelPlatformConfig platform in levelConfig.platforms)
                {
                    int obstacleLayersCount = this.getObstacleLayersCount(i);
                    int obstaclesCount = this.getObstaclesCount(i);
                    if (obstacleLayersCount == 1)
                    {
                        obstaclesCount = Math.Min(obstaclesCount, this.mObstacleGenerator.maxObstacleCountInSingleLayer);
                    }
                    platform.obstacles = this.mObstacleGenerator.generateObstacles(i, obstacleLayersCount, obstaclesCount);
                    platform.circleCount = obstacleLayersCount;
                    // Levels 0 to 79 give all obstacles the same pattern, the level index modulo
                    // 40, so level index 45 uses pattern 5.
                    if ((i >= 0) && (i < 80))
                    {
                        foreach (ObstacleConfig obstacle in platform.obstacles)
                        {
                            obstacle.moving_pattern = i % StoneBlastObstaclePatterns.k_TotalPatternCount;
                        }
                    }
                    else
                    {
                        // Each layer draws its own pattern from the shared pool. This relies on
                        // every obstacle's layerIndex being below obstacleLayersCount.
                        List<int> layerPatterns = new List<int>();
                        for (int j = 0; j < obstacleLayersCount; j++)
                        {
                            layerPatterns.Add(this.takeRandomMovingPatternOut(movingPatterns));
                        }
                        foreach (ObstacleConfig obstacle in platform.obstacles)
                        {
                            obstacle.moving_pattern = layerPatterns[obstacle.layerIndex];
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Random.Range with ints excludes the upper bound, so later levels get 1 or 2 layers.
        /// </summary>
        private int getObstacleLayersCount(int levelIndex)
        {
            if ((levelIndex >= 0) && (levelIndex < 80))
            {
                return 1;
            }
            return UnityEngine.Random.Range(1, 3);
        }

        /// <summary>
        /// Obstacle counts by level index: 0–9 one, 10–49 one or two, 50–79 two or three, 80–119
        /// two, 120–199 three, 200–319 four, and from 320 two to six, since the int Range excludes
        /// its upper bound.
        /// </summary>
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
            return UnityEngine.Random.Range(2, 7);
        }

        /// <summary>
        /// combinations is a matrix with one row per model and one column per shape, where 1 marks
        /// an allowed pair; shapeCount is taken from row 0's width. From level index 30 on, models
        /// are drawn from 0 to 27, and every platform of a level gets the same model and shape.
        /// </summary>
        private void generateTowers()
        {
            TextAsset asset = Resources.Load("DataGeneration/stone_tower_possible_combination_config") as TextAsset;
            List<List<int>> combinations = JsonMapper.ToObject<TowerCombinationConfig>(asset.text).combinations;
            int shapeCount = combinations[0].Count;
            this.generateFirst30LevelTower(combinations);
            HashSet<int> usedPairs = new HashSet<int>();
            for (int i = 30; i < this.mTotalLevelCount; i++)
            {
                // Clearing after 30 pairs means no pair repeats within each block of 30 levels.
                // The retry loop below needs at least 30 allowed pairs among models 0 to 27 to
                // finish.
                if (usedPairs.Count >= 30)
                {
                    usedPairs.Clear();
                }
                int modelIndex = 0;
                int shapeIndex = 0;
                while (true)
                {
                    modelIndex = UnityEngine.Random.Range(0, 28);
                    List<int> shapes = this.availableShapeIndexForModel(modelIndex, combinations);
                    if (shapes.Count > 0)
                    {
                        shapeIndex = shapes[UnityEngine.Random.Range(0, shapes.Count)];
                        // Gives a unique number per pair: with 10 shapes, model 3 and shape 4 give
                        // 34.
                        int pairKey = (modelIndex * shapeCount) + shapeIndex;
                        if (!usedPairs.Contains(pairKey))
                        {
                            usedPairs.Add(pairKey);
                            break;
                        }
                    }
                }
                LevelBuildConfig levelConfig = this.mLevelConfigs[i];
                foreach (LevelPlatformConfig platform in levelConfig.platforms)
                {
                    platform.tower.model_pattern = modelIndex;
                    platform.tower.shape_pattern = shapeIndex;
                }
            }
        }

        /// <summary>
        /// Fills level indices 0 to 29 from models 16 to 28, since BuildIndexList includes both
        /// ends; no model and shape pair repeats among these 30 levels.
        /// </summary>
        private void generateFirst30LevelTower(List<List<int>> combinations)
        {
            int shapeCount = combinations[0].Count;
            List<int> otherModelIndex = this.BuildIndexList(16, 28);
            HashSet<int> usedPairs = new HashSet<int>();
            for (int i = 0; i < 30; i++)
            {
                int modelIndex = 0;
                int shapeIndex = 0;
                while (true)
                {
                    int index = UnityEngine.Random.Range(0, otherModelIndex.Count);
                    modelIndex = otherModelIndex[index];
                    List<int> shapes = this.availableShapeIndexForModel(modelIndex, combinations);
                    if (shapes.Count > 0)
                    {
                        shapeIndex = shapes[UnityEngine.Random.Range(0, shapes.Count)];
                        int pairKey = (modelIndex * shapeCount) + shapeIndex;
                        if (!usedPairs.Contains(pairKey))
                        {
                            usedPairs.Add(pairKey);
                            break;
                        }
                    }
                }
                LevelBuildConfig levelConfig = this.mLevelConfigs[i];
                foreach (LevelPlatformConfig platform in levelConfig.platforms)
                {
                    platform.tower.model_pattern = modelIndex;
                    platform.tower.shape_pattern = shapeIndex;
                }
            }
        }

        private void generateThemes()
        {
            for (int i = 0; i < this.mTotalLevelCount; i++)
            {
                LevelBuildConfig config = this.mLevelConfigs[i];
                // The theme number is the level index itself; StoneBlastLevelDataBuilder.GetTheme
                // wraps it modulo the theme count.
                config.theme = i;
            }
        }

        /// <summary>
        /// Deals a pattern without replacement by removing it from the passed list. Once the list
        /// is empty it is refilled with all 40 numbers, so every pattern is dealt once per 40
        /// draws.
        /// </summary>
        private int takeRandomMovingPatternOut(List<int> layerPatterns)
        {
            if (layerPatterns.Count == 0)
            {
                layerPatterns.AddRange(this.allMovingPatternList());
            }
            int index = UnityEngine.Random.Range(0, layerPatterns.Count);
            int pattern = layerPatterns[index];
            layerPatterns.RemoveAt(index);
            return pattern;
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
        /// The value string has three '#'-separated parts: platform counts, matching weights and a
        /// min,max tower height, all comma-separated.
        /// </summary>
        private void populatePlatformData(int levelIndex, string configString)
        {
            string[] parts = configString.Split(new char[] { '#' });
            List<int> platformCounts = new List<int>();
            foreach (string count in parts[0].Split(new char[] { ',' }))
            {
                platformCounts.Add(Convert.ToInt32(count));
            }
            List<int> weights = new List<int>();
            foreach (string weight in parts[1].Split(new char[] { ',' }))
            {
                weights.Add(Convert.ToInt32(weight));
            }
            List<int> heightLimit = new List<int>();
            //height limit
            foreach (string height in parts[2].Split(new char[] { ',' }))
            {
                heightLimit.Add(Convert.ToInt32(height));
            }
            LevelBuildConfig levelConfig = this.mLevelConfigs[levelIndex];
            // The roll runs 0 to 100 and is checked against running weight sums. For example,
            // counts 1,2,3 with weights 30,50,20 and a roll of 45 pass the sum 30, stop at 80 and
            // give 2 platforms. A roll above the total weight keeps the default of 2.
            int roll = UnityEngine.Random.Range(0, 101);
            int platformCount = 2;
            int weightSum = 0;
            for (int i = 0; i < weights.Count; i++)
            {
                weightSum += weights[i];
                if (roll <= weightSum)
                {
                    platformCount = platformCounts[i];
                    UnityEngine.Debug.Log("platform count " + platformCount);
                    break;
                }
            }
            for (int j = 0; j < platformCount; j++)
            {
                LevelPlatformConfig platform = new LevelPlatformConfig();
                // Height is drawn between the two limits inclusive; the cloud value 0 to 3 later
                // picks a cloud group in the builder.
                int height = UnityEngine.Random.Range(heightLimit[0], heightLimit[1] + 1);
                int cloudCount = UnityEngine.Random.Range(0, 4);
                platform.cloudCount = cloudCount;
                platform.tower.height = height;
                levelConfig.platforms.Add(platform);
            }
        }

        private List<int> BuildIndexList(int from, int to)
        {
            List<int> list = new List<int>();
            for (int i = from; i <= to; i++)
            {
                list.Add(i);
            }
            return list;
        }

        /// <summary>
        /// Returns the column indices holding 1 in the model's row, that is, the shapes allowed for
        /// that model.
        /// </summary>
        private List<int> availableShapeIndexForModel(int modelIndex, List<List<int>> combinations)
        {
            List<int> shapes = new List<int>();
            List<int> row = combinations[modelIndex];
            for (int i = 0; i < row.Count; i++)
            {
                if (row[i] == 1)
                {
                    shapes.Add(i);
                }
            }
            return shapes;
        }

        /// <summary>
        /// Shape of the tower combination resource: a list of rows of 0 or 1 flags.
        /// </summary>
        public class TowerCombinationConfig
        {
            public List<List<int>> combinations;
        }
    }
}
