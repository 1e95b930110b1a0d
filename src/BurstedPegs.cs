/*
 * Holds a count paired with an ObjectType, both filled by the constructor.
 */
using UnityEngine;

public class BurstedPegs
{
    public int count;
    public ObjectType objectType;

    public BurstedPegs(int count, ObjectType objectType)
    {
        this.count = count;
        this.objectType = objectType;
    }
}
