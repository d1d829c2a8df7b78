/// <summary>
/// Tracks which of four sides a wall piece extends toward as bit flags in wallExtension, and
/// processWallState maps the current combination to one of sixteen WallState values. Callers add or
/// remove side flags, then call processWallState; wallState does not change until that call. Every
/// combination of the four side flags matches exactly one case, so processWallState always assigns
/// a state, and the normal flag is never read by it.
/// </summary>
public class WallLogic
{
    /// <summary>
    /// Distinct single bits, so several sides combine in one byte; normal is its own bit and is not
    /// cleared by removeAllExtensions.
    /// </summary>
    public enum WallExtended:byte
    {
        normal          = 0x02,
        topExtended     = 0x04,
        bottomExtended  = 0x08,
        leftExtended    = 0x10,
        rightExtended   = 0x20
    }
    
    /// <summary>
    /// Sequential values, not flags; each names one side combination.
    /// </summary>
    public enum WallState : byte
    {
        normal              = 0,
        bottomExtended      = 1,
        topExtended         = 2,
        leftExtended        = 3,
        rightExtended       = 4,
        bottomTopExtended   = 5,
        leftRightExtended   = 6,
        topLeftCorner       = 7,
        topRightCorner      = 8,
        bottomLeftCorner    = 9,
        bottomRightCorner   = 10,
        middleNoTopExtended    = 11,
        middleNoLeftExtended   = 12,
        middleNoRightExtended  = 13,
        middleNoBottomExtended = 14,
        middle = 15
    }
    
    /// <summary>
    /// Starts at 0 with no flag set, not at normal.
    /// </summary>
    public WallExtended wallExtension;
    public WallState wallState ;
    /// <summary>
    /// The wall argument is not stored.
    /// </summary>
    public WallLogic(Wall wall)
    {
    }
    public bool isTopExtended()
    {
        return isExtended(WallExtended.topExtended);
    }
    public bool isRightExtended()
    {
        return isExtended(WallExtended.rightExtended);
    }
    public bool isBottomExtended()
    {
        return isExtended(WallExtended.bottomExtended);
    }
    public bool isLeftExtended()
    {
        return isExtended(WallExtended.leftExtended);
    }
    
    public void addTopExtension()
    {
        wallExtension |= WallExtended.topExtended;
    }
    
    public void addRightExtension()
    {
        wallExtension |= WallExtended.rightExtended;
    }
        
    public void addBottomExtension()
    {
        wallExtension |= WallExtended.bottomExtended;
    }
    
    public void addLeftExtension()
    {
        wallExtension |= WallExtended.leftExtended;
    }

    public void removeTopExtension()
    {
        // The check makes the subtraction equal to clearing the bit; subtracting an unset flag
        // would alter other bits.
        if(isExtended(WallExtended.topExtended))
        {
            wallExtension -= WallExtended.topExtended;
        }
    }
    
    public void removeRightExtension()
    {
        if(isExtended(WallExtended.rightExtended))
        {
            wallExtension -= WallExtended.rightExtended;
        }
    }
        
    public void removeBottomExtension()
    {
        if(isExtended(WallExtended.bottomExtended))
        {        
            wallExtension -= WallExtended.bottomExtended;
        }
    }
    
    public void removeLeftExtension()
    {
        if(isExtended(WallExtended.leftExtended))
        {        
            wallExtension -= WallExtended.leftExtended;
        }
    }
    /// <summary>
    /// True only when every bit of we is set; callers pass single flags.
    /// </summary>
    private bool isExtended(WallExtended we)
    {
        return (wallExtension & we) == we;
    }
    
    public void processWallState()
    {
        //can be NotExtended
        bool baseBottom = isBottomExtended();
        bool baseTop    = isTopExtended();
        bool baseRight  = isRightExtended();
        bool baseLeft   = isLeftExtended();
        
        //0.
        bool normal = ( !baseBottom && !baseTop && !baseLeft && !baseRight);
        
        // The cases are mutually exclusive and cover all sixteen on/off combinations of the four
        // sides, so the order of the if chain below does not change the result.
        bool bottom = (  baseBottom && !baseTop && !baseLeft && !baseRight);
        bool top    = (!baseBottom &&  baseTop && !baseLeft && !baseRight);
        bool left   = (!baseBottom && !baseTop &&  baseLeft && !baseRight);
        bool right  = (!baseBottom && !baseTop && !baseLeft &&  baseRight);
        
        bool bottomTop = ( baseBottom && baseTop  && !baseLeft && !baseRight);
        bool leftRight  = ( !baseBottom && !baseTop  && baseLeft && baseRight);
        // Example: bottom and right set with top and left clear gives topLeftCorner; wallExtension
        // 0x14, top and left set, gives bottomRightCorner.
        bool topLeft    = ( baseBottom && !baseTop  && !baseLeft && baseRight);
        bool topRight  = ( baseBottom && !baseTop  && baseLeft && !baseRight);
        
        bool bottomLeft = ( !baseBottom && baseTop  && !baseLeft && baseRight);
        bool bottomRight  = ( !baseBottom && baseTop  && baseLeft && !baseRight);
        
        bool middleNoTop    = (  baseBottom && !baseTop  &&  baseLeft &&  baseRight);
        bool middleNoLeft   = (  baseBottom &&  baseTop  && !baseLeft &&  baseRight);
        bool middleNoRight  = (  baseBottom &&  baseTop  &&  baseLeft && !baseRight);
        bool middleNoBottom = ( !baseBottom &&  baseTop  &&  baseLeft &&  baseRight);
        
        
        bool middle          = (  baseBottom &&  baseTop  &&  baseLeft &&  baseRight);
        
        if (normal)
        {
            this.wallState = WallState.normal;
        }
        else if(middle)
        {
            this.wallState = WallState.middle;
        }
        else if(middleNoTop)
        {
            this.wallState = WallState.middleNoTopExtended;
        }
        else if(middleNoLeft)
        {
            this.wallState = WallState.middleNoLeftExtended;
        }
        else if(middleNoRight)
        {
            this.wallState = WallState.middleNoRightExtended;
        }
        else if(middleNoBottom)
        {
            this.wallState = WallState.middleNoBottomExtended;
        }
        else if(bottom)
        {
            this.wallState = WallState.bottomExtended;
        }
        else if(top)
        {
            this.wallState = WallState.topExtended;
        }
        else if(left)
        {
            this.wallState = WallState.leftExtended;
        }
        else if(right)
        {
            this.wallState = WallState.rightExtended;
        }
        else if(bottomTop)
        {
            this.wallState = WallState.bottomTopExtended;
        }
        else if(leftRight)
        {
            this.wallState = WallState.leftRightExtended;
        }
        else if(topLeft)
        {
            this.wallState = WallState.topLeftCorner;
        }
        else if(topRight)
        {
            this.wallState = WallState.topRightCorner;
        }
        else if(bottomLeft)
        {
            this.wallState = WallState.bottomLeftCorner;
        }
        else if(bottomRight)
        {
            this.wallState = WallState.bottomRightCorner;
        }
    }
    
    /// <summary>
    /// Clears only the four side flags; the normal flag stays as it was.
    /// </summary>
    public void removeAllExtensions()
    {
        removeTopExtension();
        removeRightExtension();
        removeBottomExtension();
        removeLeftExtension();
    }
}
