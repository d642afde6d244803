using System;
using UnityEngine;

class CM3Highscore : IComparable<CM3Highscore>
{

    /// <summary>
    /// who has set the highscore?
    /// </summary>
    string name;
    /// <summary>
    /// the points the player has.
    /// </summary>
    int points;


    public CM3Highscore(string name, int points)
    {
        this.name = name;
        this.points = points;
    }

    public int Points
    {
        get { return points; }
    }

    public string Name
    {
        get { return name; }
    }

    public int CompareTo(CM3Highscore other)
    {
        // The result is negated, so higher points sort first. A null other throws a
        // NullReferenceException.
        return points.CompareTo(other.points) * (-1);
    }

    public override string ToString()
    {
        return "Highscore: (" + name + ", " + points + ")";
    }
}
