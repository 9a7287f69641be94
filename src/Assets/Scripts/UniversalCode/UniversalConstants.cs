// playerBuilder.RoomsAndChannels.cs imports this namespace; the other playerBuilder pieces that name these
// enums (playerBuilder.CellChanges.cs, Scripts/playerBuilder.cs, ...) were split off without the using.
global using UniversalConstants;

namespace UniversalConstants
{
    // cellID values
    public enum cellValues
    {
        none = 0,
        ground = 1,
        stair = 2,
        magnetic = 5, //rocky asteroids: magnetic..nonfertile
        nonfertile = 6,
        oilAsteroid = 7,
        purpleFertile = 8,
        crystalAsteroid = 9,
    }

    // job.newCellType values, and the roles whose jobs show on a cell (updateJobCell)
    public enum jobTypes
    {
        cell = 0,
        item = 1,
        removeCell = 2,
        wallBuild = 4,
        wallStrip = 5,
        utilityCell = 6,
        CHANNEL = 6,
        complete_utilityRemove = 7,
        CHANNELREMOVE = 7,
        shipBuild = 8,
        complete_removeCell = 9, //dismantling a docked ship

        complete_remove = 1, //miner
        complete_build = 2, //engineer
        repair_remove = 5, //janitor (mess and vent damage)
    }

    // roomID / areaID values
    public enum areaSet
    {
        void_space = 0,
    }

    // playerBuilder.dockStatus values
    public enum dockStates
    {
        none = 0,
    }

    // ids the tutorial waits for when a job is placed (playerBuilder.RoomsAndChannels.cs: nodes 13/25, 60, 44)
    public enum furnitureRefs
    {
        life_support = 1, //the power line (channel 1) that connects the life support
        factory = 8, //the bed (not the basic one) of node 60
        stand = 16, //the fish tank of node 44
    }

    // job roles for room furniture
    public enum roomTasks
    {
        janitor = 5,
        supervisor = 6, //botanist tending planting bays
    }

    // meeple.cancelTasks role filter
    public enum meepleAction
    {
        work = 2, //construction work
    }

    // itemID values
    public enum items
    {
        none = 0,
    }
}
