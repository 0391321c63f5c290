/*
 * Plain data classes for cloud setup: a config holds groups, and each group holds clouds with an
 * id, position and scale.
 */
using System.Collections.Generic;

public class StoneBlastCloudConfigModel
{
    public List<StoneBlastCloudGroups> Groups;

}

/// <summary>
/// 云数据组
/// </summary>
public class StoneBlastCloudGroups
{
    public List<StoneBlastCloudDate> Clouds;

}

public class StoneBlastCloudDate
{
    public string CloudId;
    public myVector3 CloudPostion;

    public myVector3 CloudScal;

}
