using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One cell of the server's grid, in one space (spaceT) at cell (x, z) of SvNetMan.sectorSize.
/// centered holds the entities whose position lies in this cell; controlled holds the entities
/// whose sectorRange covers it. A cell that may hold random-spawn entities no player is near is
/// put in checkSectors, the set SvNetMan sweeps to despawn them.
/// </summary>
public class Sector
{
    public Transform spaceT;
    public int x;
    public int z;
    public HashSet<ShEntity> centered = new HashSet<ShEntity>();
    public HashSet<ShEntity> controlled = new HashSet<ShEntity>();

    private HashSet<Sector> checkSectors;

    public Sector(Transform spaceT, int x, int z, HashSet<Sector> checkSectors)
    {
        this.spaceT = spaceT;
        this.x = x;
        this.z = z;
        this.checkSectors = checkSectors;
    }

    public void AddCentered(ShEntity entity)
    {
        centered.Add(entity);

        // A random entity may have walked or driven out of every player's range.
        if (entity.svEntity.randomSpawn)
            checkSectors.Add(this);
    }

    public void RemoveCentered(ShEntity entity)
    {
        centered.Remove(entity);
    }

    public void AddControlled(ShEntity entity)
    {
        controlled.Add(entity);
    }

    public void RemoveControlled(ShEntity entity)
    {
        controlled.Remove(entity);

        // A player leaving may leave this cell with no player in range.
        if (!entity.svEntity.IsServerside())
            checkSectors.Add(this);
    }

    /// <summary>
    /// The cells within range of this one: min inclusive, max exclusive, so this cell is always
    /// inside. For example x = 5 and range 2 give minX = 3 and maxX = 8.
    /// </summary>
    public void GetSectorLimits(int range, out int minX, out int maxX, out int minZ, out int maxZ)
    {
        minX = x - range;
        maxX = x + range + 1;
        minZ = z - range;
        maxZ = z + range + 1;
    }

    public bool IsSameSector(Sector other)
    {
        return spaceT == other.spaceT && x == other.x && z == other.z;
    }

    /// <summary>
    /// True when a client's player has this cell in its range.
    /// </summary>
    public bool PlayerControlled()
    {
        foreach (ShEntity entity in controlled)
        {
            if (!entity.svEntity.IsServerside())
                return true;
        }

        return false;
    }
}
