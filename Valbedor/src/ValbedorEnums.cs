/*
 * Enumerations for battle stages, factions, scenes and planet-scene turns.
 */
namespace Valbedor
{
    public enum BattleStage
    {
        Beginning,
        PlayerFirstStrike,
        EnemyFirstStrike,
        PlayerAttack,
        EnemyAttack,
        PlayerRetreat,
        EnemyRetreat,
        Victory,
        Defeat,
        Ending
    }
    /// <summary>
    /// Fleet.moveTo merges fleets whose factions match and otherwise starts a Battle, passing a
    /// moving Player fleet first and otherwise the occupant first.
    /// </summary>
    public enum ValbedorFaction
    {
        Player, Enemy, None
    }
    public enum ValbedorScene
    {
        PlanetScene,
        SystemScene,
        Title,
        MainMenu,
        DifficultySelection,
        Credits,
        HowToPlay,
        AdvancedRules,
        Victory,
        Defeat
    }
    public enum PlanetSceneTurn
    {
        PlayerTurn, EnemyTurn
    }
}
