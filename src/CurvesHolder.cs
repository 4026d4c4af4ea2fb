/*
 * Looks up the animation curve for a CurveType in the shared instance's Curves list; the first
 * matching item wins, and null is returned when none matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class CurveItem
{
    public AnimationCurve Curve;
    
    public CurveType Type;
}

public class CurvesHolder : Singleton<CurvesHolder>
{
    public List<CurveItem> Curves;

    public static AnimationCurve GetCurve(CurveType type)
    {
        var curveItem = Instance.Curves.FirstOrDefault(x => x.Type == type);
        return curveItem != null ? curveItem.Curve : null;
    }
}
