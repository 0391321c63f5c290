/*
 * Turns a parsed LevelBuildConfig into the StoneBlastLevelBuildData the scene uses. Creating a
 * builder loads the tower pattern table, the obstacle pattern table and the theme list from
 * resources. ConvertFrom walks the platforms in order and adds one stone arrangement and one
 * obstacle arrangement for each. Index i in both lists is therefore platform i, and the theme
 * picked by the level's theme number is attached last.
 */
namespace StoneBlast
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using YamlDotNet.Serialization;
    using LitJson;

    public class StoneBlastLevelDataBuilder
    {
        private StoneBlastLevelTowerBuildPatterns mTowerBuildPatterns= new StoneBlastLevelTowerBuildPatterns();
        private StoneBlastObstaclePatterns mObstacleRotationPatterns= new StoneBlastObstaclePatterns();
        /// <summary>
        /// Filled once by the constructor; GetTheme wraps indices into it.
        /// </summary>
        private List<StoneBlastLevelTheme> mThemes= new List<StoneBlastLevelTheme>();

        public StoneBlastLevelDataBuilder()
        {
            this.mParseThemes();
        }

        /// <summary>
        /// Indices wrap modulo the theme count, so with 12 themes the theme number 3499 picks entry
        /// 7. With no themes the result is null.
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
        /// Each entry of the themes array is one string with six '-'-separated parts: fog color,
        /// then the background, platform and obstacle material names, then comma-separated stone
        /// materials, then UI color. No part may therefore contain '-' itself.
        /// </summary>
        private void mParseThemes()
        {
            TextAsset asset = Resources.Load("stone_blast_level_themes") as TextAsset;
            JsonData data = JsonMapper.ToObject<JsonData>(asset.text)["themes"];
            foreach (object themeEntry in data)
            {
                string themeString = themeEntry.ToString();
                char[] separator = new char[] { '-' };
                string[] parts = themeString.Split(separator);
                StoneBlastLevelTheme theme = new StoneBlastLevelTheme();
                Color fogColor;
                ColorUtility.TryParseHtmlString(parts[0], out fogColor);
                theme.FogColor = fogColor;
                theme.BackgroundMaterial = parts[1];
                theme.PlatformMaterial = parts[2];
                theme.ObstacleMaterial = parts[3];
                char[] stoneSeparator = new char[] { ',' };
                theme.StoneMaterials = new List<string>(parts[4].Split(stoneSeparator));
                Color uiColor;
                ColorUtility.TryParseHtmlString(parts[5], out uiColor);
                theme.UIColor = uiColor;
                this.mThemes.Add(theme);
            }
        }

        public StoneBlastLevelBuildData ConvertFrom(LevelBuildConfig buildConfig)
        {
            StoneBlastLevelBuildData data = new StoneBlastLevelBuildData();
            List<LevelPlatformConfig> platforms = buildConfig.platforms;
            List<StoneArrangement> stoneArrangements = new List<StoneArrangement>();
            List<ObstacleArrangement> obstacleArrangements = new List<ObstacleArrangement>();
            for (int i = 0; i < platforms.Count; i++)
            {
                LevelPlatformConfig platformConfig = platforms[i];
                stoneArrangements.Add(this.getStoneArrangement(platformConfig));
                obstacleArrangements.Add(this.getObstacleArrangement(platformConfig));
            }
            data.StoneArrangements = stoneArrangements;
            data.ObstacleArrangements = obstacleArrangements;
            data.Theme = this.GetTheme(buildConfig.theme);
            return data;
        }

        public StoneArrangement getStoneArrangement(LevelPlatformConfig platformConfig)
        {
            StoneArrangement arrangement = new StoneArrangement();
            List<Stone> stones = new List<Stone>();
            List<StoneBlastCloudDate> clouds = new List<StoneBlastCloudDate>();
            arrangement.Stones = stones;
            arrangement.Clouds = clouds;
            // Model ids come from the model pattern, while scales, rotations and the offset all
            // come from the shape pattern; each table wraps the number modulo its size.
            List<string> modelIds = this.mTowerBuildPatterns.ModelIds(platformConfig.tower.model_pattern);
            List<float> shapesScale = this.mTowerBuildPatterns.ModelScales(platformConfig.tower.shape_pattern);
            List<int> rotations = this.mTowerBuildPatterns.Rotations(platformConfig.tower.shape_pattern);
            Vector2 rotationCenterOffset = this.mTowerBuildPatterns.Offset(platformConfig.tower.shape_pattern);
            int rotation = 0;
            // cloudCount is used as an index: value 2 copies every cloud of group 2, so that group
            // has to exist in the data manager's cloud config.
            int cloudIndex = platformConfig.cloudCount;
            for (int j = 0; j < Singleton<StoneBlastDataManager>.Instance.cloudConfig.Groups[cloudIndex].Clouds.Count; j++)
            {
                StoneBlastCloudDate cloud = new StoneBlastCloudDate();
                cloud.CloudId = Singleton<StoneBlastDataManager>.Instance.cloudConfig.Groups[cloudIndex].Clouds[j].CloudId;
                cloud.CloudPostion = Singleton<StoneBlastDataManager>.Instance.cloudConfig.Groups[cloudIndex].Clouds[j].CloudPostion;
                cloud.CloudScal = Singleton<StoneBlastDataManager>.Instance.cloudConfig.Groups[cloudIndex].Clouds[j].CloudScal;
                clouds.Add(cloud);

            }
            // Makes one stone per unit of tower height. Models and scales cycle through their
            // lists by modulo, and rotation accumulates, so steps [0,15] over four stones give
            // rotations 0, 15, 15, 30.
            for (int i = 0; i < platformConfig.tower.height; i++)
            {
                Stone stone = new Stone();
                stone.ModelId = modelIds[i % modelIds.Count];
                float scale = shapesScale[i % shapesScale.Count];
                stone.Scale = new Vector3(scale, 1f, scale);
                rotation += rotations[i % rotations.Count];
                stone.Rotation = rotation;
                // All stones of the platform share the same offset.
                stone.Offset = rotationCenterOffset;
                stones.Add(stone);
            }
            return arrangement;
        }

        public ObstacleArrangement getObstacleArrangement(LevelPlatformConfig platformConfig)
        {
            List<ObstacleConfig> obstacles = platformConfig.obstacles;
            List<Obstacle> obstacleList = new List<Obstacle>();
            for (int i = 0; i < obstacles.Count; i++)
            {
                ObstacleConfig obstacleConfig = obstacles[i];
                Obstacle obstacle = new Obstacle();
                // The type indexes the model list directly, with no wrap. Pattern numbers of 20 or
                // more come back as reversed phases.
                obstacle.ID = this.mObstacleRotationPatterns.GetModelName(obstacleConfig.type);
                obstacle.MovingPhases = this.mObstacleRotationPatterns.GetObstacleRotationPattern(obstacleConfig.moving_pattern);
                // initial_position is taken as degrees and negated, so 90 gives a turn of -90
                // degrees about Vector3.up.
                obstacle.InitialRotation = Quaternion.AngleAxis(-obstacleConfig.initial_position, Vector3.up);
                obstacleList.Add(obstacle);
            }
            // ObstacleCircles copies circleCount, which the generator sets to the obstacle layer
            // count.
            return new ObstacleArrangement { Obstacles =obstacleList,ObstacleCircles = platformConfig.circleCount };
        }
    }
}
