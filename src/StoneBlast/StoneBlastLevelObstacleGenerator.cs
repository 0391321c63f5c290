/*
 * Randomly places obstacles around a 360-degree circle in each layer, using limits read once from
 * a JSON asset in the constructor. generateObstacles first splits the total count across layers.
 * For each layer it then picks size indexes whose angles sum within the range for that layer
 * count, and spreads them round the circle with gaps of at least min_interval. Every stage retries
 * its random draws until its limits hold, so settings that no draw can satisfy keep it looping.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

namespace StoneBlast
{
    public class StoneBlastLevelObstacleGenerator
    {
        public int min_interval;
        public List<int> possibleSizes = new List<int>();
        public List<int> minAngle = new List<int>();
        public List<int> maxAngle = new List<int>();
        public int maxObstacleCountInSingleLayer;

        public StoneBlastLevelObstacleGenerator()
        {
            var text_asset = Resources.Load("DataGeneration/stone_blast_obstacle_generation_config") as TextAsset;   
            var jsonData = JsonMapper.ToObject<JsonData>(text_asset.text);
            // Indexes 0, 1 and 2 of minAngle and maxAngle hold the limits for one, two and three
            // layers, matching layerCount - 1 in findPossibleSize.
            min_interval = (int)jsonData["min_interval"];
            minAngle.Add((int)jsonData["single_layer_total_angle_min"]);
            minAngle.Add((int)jsonData["double_layer_total_angle_min"]);
            minAngle.Add((int)jsonData["trible_layer_total_angle_min"]);
            maxAngle.Add((int)jsonData["single_layer_total_angle_max"]);
            maxAngle.Add((int)jsonData["double_layer_total_angle_max"]);
            maxAngle.Add((int)jsonData["trible_layer_total_angle_max"]);
            maxObstacleCountInSingleLayer = (int)jsonData["single_layer_max_obstacles"];
            var jsonList = jsonData["possible_size"];
            for (int i = 0; i < jsonList.Count; i++)
            {
                possibleSizes.Add((int)jsonList[i]);
            }

        }

        /// <summary>
        /// Retries until every layer gets a count; the last layer takes whatever remains, and only
        /// if at least one remains and it fits within maxObstacleCountInSingleLayer.
        /// </summary>
        public List<ObstacleConfig> generateObstacles(int levelIndex, int layerCount, int totalObstacleCount)
        {
            List<int> layerObstacleCount = new List<int>();
			bool success = false;
			do {
				int remainCount = totalObstacleCount;
				layerObstacleCount.Clear ();
				for (int i = 0; i < layerCount; i++) {
					if (i == layerCount - 1 && remainCount > 0 && remainCount <= maxObstacleCountInSingleLayer) {
						layerObstacleCount.Add (remainCount);
						success = true;
					} else {
						// Earlier layers take at most 3 because the integer Random.Range excludes
						// its upper bound, so with remainCount 10 a layer draws 1 to 3.
						int maxCountInThisLayer = Mathf.Min (4, remainCount);
						int obstacleInThisLayer = Random.Range (1, maxCountInThisLayer);
						layerObstacleCount.Add (obstacleInThisLayer);
						remainCount -= obstacleInThisLayer;
					}
				}
			} while (!success);

			List<ObstacleConfig> result = new List<ObstacleConfig> ();
            for (int i = 0; i < layerObstacleCount.Count; i++)
            {
                int obstacleCountInThisLayer = layerObstacleCount[i];
                // The angle limits depend on the total layerCount, not on this layer's index i.
                List<int> sizes = findPossibleSize(obstacleCountInThisLayer, layerCount);
                List<int> startPositions = findPossibleStartPositions(sizes);
                for (int j = 0; j < obstacleCountInThisLayer; j++)
                {
                    int size = sizes[j];
                    int pos = startPositions[j];
                    ObstacleConfig config = new ObstacleConfig();
                    // Encodes layer and size together: size index 3 on layer 2 gives type 13.
                    config.type = size + i * 5;
                    config.initial_position = pos;
                    config.layerIndex = i;
                    result.Add(config);
                }
            }

            return result;

        }

        List<int> findPossibleSize(int count, int layerCount)
        {
            int minTotalAngle = minAngle[layerCount - 1];
            int maxTotalAngle = maxAngle[layerCount - 1];
            List<int> sizeIndexes = new List<int>();
            while (true)
            {
                sizeIndexes = randomSizeIndexList(count);
                int totalAngle = getTotalAngle(sizeIndexes);
                if (totalAngle >= minTotalAngle
                    && totalAngle <= maxTotalAngle
                    && (totalAngle + min_interval * count < 360))
                {
                    break;
                }
            }

            return sizeIndexes;

        }

        List<int> findPossibleStartPositions(List<int> sizeIndexes)
        {
            int totalAngle = getTotalAngle(sizeIndexes);
            List<int> intervals = new List<int>();
            // This is the angle left after the sizes and minimum gaps. For example, sizes summing
            // 100 with min_interval 10 and three obstacles leave 230, which is the exclusive upper
            // bound for each gap.
            int remainAngle = 360 - totalAngle - min_interval * sizeIndexes.Count;
            while (true)
            {
                bool success = true;
                int totalInterAngle = 0;
                intervals.Clear();
                foreach (int index in sizeIndexes)
                {
                    // Each gap is drawn independently, so the combined check below decides whether
                    // the whole set is usable.
                    int interval = Random.Range(min_interval, remainAngle);
                    intervals.Add(interval);
                    totalInterAngle += interval;
                    // A draw is rejected if the obstacles plus the gaps so far exceed the full
                    // circle.
                    if (totalAngle + totalInterAngle > 360)
                    {
                        success = false;
                    }
                }

                if (success)
                {
                    break;
                }
            }

            List<int> startPositions = new List<int>();
            int nextAngle = 0;
            // Each obstacle starts one gap after the previous one ends. Sizes 30 and 40 with gaps
            // 10 and 20 start at 10 and 60.
            for (int i = 0; i < sizeIndexes.Count; i++)
            {
                int interval = intervals[i];
                int fromAngle = interval + nextAngle;
                nextAngle = fromAngle + possibleSizes[sizeIndexes[i]];
                startPositions.Add(fromAngle);
            }

            return startPositions;


        }

        int getTotalAngle(List<int> sizeIndexes)
        {
            int totalAngle = 0;
            foreach (int sizeIndex in sizeIndexes)
            {
                int angle = possibleSizes[sizeIndex];
                totalAngle += angle;
            }

            return totalAngle;
        }

        List<int> randomSizeIndexList(int count)
        {
            List<int> result = new List<int>();
            // Draws indexes 0 to 4, so possibleSizes needs at least five entries.
            int maxIndex = 5;
            for (int i = 0; i < count; i++)
            {
                result.Add(Random.Range(0, maxIndex));
            }

            return result;
        }
    }


}
