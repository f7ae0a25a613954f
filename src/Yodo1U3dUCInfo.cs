/*
 * Holds channel login settings as plain properties: login type, orientation, environment and
 * region code. Nothing is validated, so unset enums keep their default value and RegionCode stays
 * null.
 */
using System;

public class Yodo1U3dUCInfo
{
    private Yodo1U3dConstants.LoginType  loginType;
    private Yodo1U3dConstants.ChannelOrientation orientation;
    /// <summary>
    /// This backs the Environment property, despite its different name.
    /// </summary>
    private Yodo1U3dConstants.UCEnvironment evn;

    private string regionCode;


    public Yodo1U3dUCInfo()
    {

    }

    public Yodo1U3dConstants.LoginType LoginType
    {
        get
        {
            return loginType;
        }
        set
        {
            loginType = value;
        }
    }

    public Yodo1U3dConstants.ChannelOrientation Orientation
    {
        get
        {
            return orientation;
        }
        set
        {
            orientation = value;
        }
    }

    public Yodo1U3dConstants.UCEnvironment Environment
    {
        get
        {
            return evn;
        }
        set
        {
            evn = value;
        }
    }

    public string RegionCode
    {
        get
        {
            return regionCode;
        }
        set
        {
            regionCode = value;
        }
    }


}
