/*
 * Holds the compact text format for generated levels and the richer data the scene is built from.
 * Each config class writes itself with ToString and reads the same layout back in a static
 * FromString. An obstacle's or tower's numbers are joined by '$' and obstacles within a platform
 * by '&'. A platform's obstacles, tower, circle count and cloud count are joined by '^', platforms
 * by '!', and the theme number follows '@'. The classes after them hold the per-platform stones,
 * clouds and obstacle motions that StoneBlastLevelDataBuilder fills in from a parsed config.
 */
namespace StoneBlast
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using UnityEngine;

    public class ObstacleConfig
    {
        /// <summary>
        /// Left out of the string form; StoneBlastLevelDataGenerator.generateObstacles reads it to
        /// give each obstacle its layer's moving pattern.
        /// </summary>
        [NonSerialized]
        public int layerIndex;
        public int moving_pattern;
        public int type;
        public int initial_position;

        /// <summary>
        /// Field order is type, moving pattern, initial position, so type 2, pattern 5, position 90
        /// gives "2$5$90"; FromString reads the same order.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}${1}${2}", this.type, this.moving_pattern, this.initial_position);
        }

        public static ObstacleConfig FromString(string configString)
        {
            // Empty input returns null so that LevelPlatformConfig.FromString can skip it. A
            // platform with no obstacles writes nothing before its first '^', and that empty
            // segment parses to no entries.
            if (string.IsNullOrEmpty(configString))

                return null;
            string[] fields = configString.Split(new char[] { '$' });
            return new ObstacleConfig { type = Convert.ToInt32(fields[0]), moving_pattern = Convert.ToInt32(fields[1]), initial_position = Convert.ToInt32(fields[2])
               };
        }
    }

    public class LevelTowerConfig
    {
        public int height;
        public int model_pattern;
        public int shape_pattern;

        /// <summary>
        /// Order is shape, model, height, which differs from the field declaration order;
        /// FromString reads it back the same way.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}${1}${2}", this.shape_pattern, this.model_pattern, this.height);
        }

        public static LevelTowerConfig FromString(string configString)
        {
            if (string.IsNullOrEmpty(configString))
            {
                return null;
            }
            string[] fields = configString.Split(new char[] { '$' });
            return new LevelTowerConfig { shape_pattern = Convert.ToInt32(fields[0]), model_pattern = Convert.ToInt32(fields[1]), height = Convert.ToInt32(fields[2]) };
        }
    }

    public class LevelPlatformConfig
    {
        public int circleCount;
        public int cloudCount;
        public List<ObstacleConfig> obstacles = new List<ObstacleConfig>();
        public LevelTowerConfig tower = new LevelTowerConfig();

        /// <summary>
        /// Example: two obstacles, a tower with shape 3, model 7, height 12, one circle and cloud
        /// value 2 give "2$5$90&amp;1$5$180^3$7$12^1^2".
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < this.obstacles.Count; i++)
            {
                builder.Append(this.obstacles[i].ToString());
                if (i != (this.obstacles.Count - 1))
                {
                    builder.Append("&");
                }
            }
            builder.Append("^");
            builder.Append(this.tower.ToString());
            builder.Append("^");
            builder.Append(this.circleCount.ToString());

            builder.Append("^");
            builder.Append(this.cloudCount.ToString());
            return builder.ToString();
        }

        public static LevelPlatformConfig FromString(string configString)
        {
            if (string.IsNullOrEmpty(configString))
            {
                return null;
            }
            LevelPlatformConfig config = new LevelPlatformConfig();
            string[] parts = configString.Split(new char[] { '^' });
            string obstaclesString = parts[0];
            char[] separator = new char[] { '&' };
            foreach (string obstacleString in obstaclesString.Split(separator))
            {
                ObstacleConfig obstacle = ObstacleConfig.FromString(obstacleString);
                if (obstacle != null)
                {
                    config.obstacles.Add(obstacle);
                }
            }
            config.tower = LevelTowerConfig.FromString(parts[1]);
            config.circleCount = Convert.ToInt32(parts[2]);
            config.cloudCount = Convert.ToInt32(parts[3]);
            return config;
        }
    }

    public class LevelBuildConfig
    {
        public List<LevelPlatformConfig> platforms = new List<LevelPlatformConfig>();
        public int theme;

        /// <summary>
        /// With platform strings A and B and theme 4 the result is "A!B@4".
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < this.platforms.Count; i++)
            {
                builder.Append(this.platforms[i].ToString());
                if (i != (this.platforms.Count - 1))
                {
                    builder.Append("!");
                }
            }
            builder.Append("@");
            builder.Append(this.theme.ToString());
            return builder.ToString();
        }

        public static LevelBuildConfig FromString(string configString)
        {
            if (string.IsNullOrEmpty(configString))
            {
                return null;
            }
            LevelBuildConfig config = new LevelBuildConfig();
            string[] parts = configString.Split(new char[] { '@' });
            string platformsString = parts[0];
            string themeString = parts[1];
            char[] separator = new char[] { '!' };
            foreach (string platformString in platformsString.Split(separator))
            {
                LevelPlatformConfig platform = LevelPlatformConfig.FromString(platformString);
                // Empty platform segments are dropped, so the list holds only parsed platforms.
                if (platform != null)
                {
                    config.platforms.Add(platform);
                }
            }
            config.theme = Convert.ToInt32(themeString);
            return config;
        }
    }

    [Serializable]
    public class StoneArrangement
    {
        public List<Stone> Stones;
        public List<StoneBlastCloudDate> Clouds;

    }

    [Serializable]
    public class Stone
    {
        public string ModelId;
        /// <summary>
        /// The builder puts the shape scale on x and z and keeps y at 1, so stones widen or narrow
        /// without changing height.
        /// </summary>
        public Vector3 Scale;
        /// <summary>
        /// Running total of the shape's rotation steps up to and including this stone.
        /// </summary>
        public float Rotation;
        public Vector2 Offset;
    }

    [Serializable]
    public class ObstacleArrangement
    {
        public List<Obstacle> Obstacles;
        /// <summary>
        /// Copied from the platform's circleCount, which the generator sets to the number of
        /// obstacle layers.
        /// </summary>
        public int ObstacleCircles;
    }

    [Serializable]
    public class Obstacle
    {
        public string ID;
        /// <summary>
        /// Built as a turn about the up axis by the negated initial_position, in degrees.
        /// </summary>
        public Quaternion InitialRotation;
        public List<ObstacleMovingPhase> MovingPhases;
    }

    public class ObstacleMovingPhase
    {
        public float Duration;
        /// <summary>
        /// Signed: its sign follows the sum of start and target speed, and reversed patterns negate
        /// it.
        /// </summary>
        public float Distance;
        public DG.Tweening.Ease Ease;
        public float TargetSpeed;
    }

    public class StoneBlastLevelTheme
    {
        public Color FogColor;
        public string BackgroundMaterial;
        public string PlatformMaterial;
        public string ObstacleMaterial;
        public List<string> StoneMaterials;
        public Color UIColor;
    }

    [Serializable]
    public class StoneBlastLevelBuildData
    {
        public List<StoneArrangement> StoneArrangements;
        public List<ObstacleArrangement> ObstacleArrangements;
        public StoneBlastLevelTheme Theme;

        public override string ToString()
        {
            return JsonUtility.ToJson(this);
        }
    }
}
