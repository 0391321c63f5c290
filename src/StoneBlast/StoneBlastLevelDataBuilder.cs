namespace StoneBlast
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using YamlDotNet.Serialization;
    using LitJson;

    /// <summary>
    /// Turns the text-level configs into scene build data, using the tower patterns, the obstacle
    /// patterns and the themes loaded from Resources.
    /// </summary>
    public class StoneBlastLevelDataBuilder
    {
        private StoneBlastLevelTowerBuildPatterns mTowerBuildPatterns= new StoneBlastLevelTowerBuildPatterns();
        private StoneBlastObstaclePatterns mObstacleRotationPatterns= new StoneBlastObstaclePatterns();
        private List<StoneBlastLevelTheme> mThemes= new List<StoneBlastLevelTheme>();

        public StoneBlastLevelDataBuilder()
        {
            this.mParseThemes();
        }

        /// <summary>
        /// The index wraps around, so any non-negative theme number is valid. With 8 themes, theme
        /// 42 uses theme 2. A negative index would throw.
        /// </summary>
        public StoneBlastLevelTheme GetTheme(int index)
        {
            if ((this.mThemes != null) && (this.mThemes.Count > 0))
            {
                return this.mThemes[index % this.mThemes.Count];
            }
            return null;
        }

        /// <summary>
        /// Each theme entry is "fog-background-platform-obstacle-stones-ui", split on '-'. The
        /// stone materials are split on ','. A colour that cannot be parsed leaves that colour at
        /// its default value.
        /// </summary>
        private void mParseThemes()
        {
            TextAsset asset = Resources.Load("stone_blast_level_themes") as TextAsset;
            JsonData data = JsonMapper.ToObject<JsonData>(asset.text)["themes"];
            foreach (object data2 in data)
            {
                string str = data2.ToString();
                char[] separator = new char[] { '-' };
                string[] strArray2 = str.Split(separator);
                StoneBlastLevelTheme item = new StoneBlastLevelTheme();
                Color c;
                ColorUtility.TryParseHtmlString(strArray2[0].ToString(), out c);
                item.FogColor = c;
                item.BackgroundMaterial = strArray2[1].ToString();
                item.PlatformMaterial = strArray2[2].ToString();
                item.ObstacleMaterial = strArray2[3].ToString();
                char[] chArray2 = new char[] { ',' };
                item.StoneMaterials = new List<string>(strArray2[4].ToString().Split(chArray2));
                Color color2;
                ColorUtility.TryParseHtmlString(strArray2[5].ToString(), out color2);
                item.UIColor = color2;
                this.mThemes.Add(item);
            }
        }

        /// <summary>
        /// Builds one stone arrangement and one obstacle arrangement per platform, kept in the same
        /// order as the platforms.
        /// </summary>
        public StoneBlastLevelBuildData ConvertFrom(LevelBuildConfig buildConfig)
        {
            StoneBlastLevelBuildData data = new StoneBlastLevelBuildData();
            List<LevelPlatformConfig> platforms = buildConfig.platforms;
            List<StoneArrangement> list2 = new List<StoneArrangement>();
            List<ObstacleArrangement> list3 = new List<ObstacleArrangement>();
            for (int i = 0; i < platforms.Count; i++)
            {
                LevelPlatformConfig platformConfig = platforms[i];
                list2.Add(this.getStoneArrangement(platformConfig));
                list3.Add(this.getObstacleArrangement(platformConfig));
            }
            data.StoneArrangements = list2;
            data.ObstacleArrangements = list3;
            data.Theme = this.GetTheme(buildConfig.theme);
            return data;
        }

        /// <summary>
        /// The tower is stacked from the pattern lists, which repeat when they are shorter than the
        /// height. Rotation adds up over the stones: with rotations {10,20} and height 3, the
        /// stones get 10, 30 and 40.
        /// </summary>
        public StoneArrangement getStoneArrangement(LevelPlatformConfig platformConfig)
        {
            StoneArrangement arrangement = new StoneArrangement();
            List<Stone> list = new List<Stone>();
            List<StoneBlastCloudDate> Clouds = new List<StoneBlastCloudDate>();
            arrangement.Stones = list;
            arrangement.Clouds = Clouds;
            List<string> modelIds = this.mTowerBuildPatterns.ModelIds(platformConfig.tower.model_pattern);
            List<float> shapesScale = this.mTowerBuildPatterns.ModelScales(platformConfig.tower.shape_pattern);
            List<int> rotations = this.mTowerBuildPatterns.Rotations(platformConfig.tower.shape_pattern);
            Vector2 rotationCenterOffset = this.mTowerBuildPatterns.Offset(platformConfig.tower.shape_pattern);
            int num2 = 0;
            // cloudCount is used as a group index, not as a number of clouds. It must be below the
            // number of cloud groups.
            int cloudIndex = platformConfig.cloudCount;
            for (int j = 0; j < Singleton<StoneBlastDataManager>.Instance.cloudConfig.Groups[cloudIndex].Clouds.Count; j++)
            {
                // Each cloud is copied into a new object, so changes to the arrangement do not
                // change the shared cloud config.
                StoneBlastCloudDate cloud = new StoneBlastCloudDate();
                cloud.CloudId = Singleton<StoneBlastDataManager>.Instance.cloudConfig.Groups[cloudIndex].Clouds[j].CloudId;
                cloud.CloudPostion = Singleton<StoneBlastDataManager>.Instance.cloudConfig.Groups[cloudIndex].Clouds[j].CloudPostion;
                cloud.CloudScal = Singleton<StoneBlastDataManager>.Instance.cloudConfig.Groups[cloudIndex].Clouds[j].CloudScal;
                Clouds.Add(cloud);

            }
            for (int i = 0; i < platformConfig.tower.height; i++)
            {
                Stone item = new Stone();
                item.ModelId = modelIds[i % modelIds.Count];
                float num4 = shapesScale[i % shapesScale.Count];
                item.Scale = new Vector3(num4, 1f, num4);
                num2 += rotations[i % rotations.Count];
                item.Rotation = num2;
                item.Offset = rotationCenterOffset;
                list.Add(item);
            }
            return arrangement;
        }

        public ObstacleArrangement getObstacleArrangement(LevelPlatformConfig platformConfig)
        {
            List<ObstacleConfig> obstacles = platformConfig.obstacles;
            List<Obstacle> list2 = new List<Obstacle>();
            for (int i = 0; i < obstacles.Count; i++)
            {
                ObstacleConfig config = obstacles[i];
                Obstacle item = new Obstacle();
                item.ID = this.mObstacleRotationPatterns.GetModelName(config.type);
                item.MovingPhases = this.mObstacleRotationPatterns.GetObstacleRotaionPattern(config.moving_pattern);
                // A negative angle about Y; initial_position is in degrees.
                item.InitialRotation = Quaternion.AngleAxis((float) -config.initial_position, new Vector3(0f, 1f, 0f));
                list2.Add(item);
            }
            return new ObstacleArrangement { Obstacles =list2,ObstacleCircles = platformConfig.circleCount };
        }
    }
}
