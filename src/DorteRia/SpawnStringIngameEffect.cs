/*
 * Translates in-game effect types into pool item names, then spawns or despawns them through the
 * in-game effect pool of the PathologicalGames PoolManager. The static constructor fills one
 * int-keyed table a single time before first use. Get looks a type up in that table,
 * GetSpawnedObject spawns the item by the name it returns, and the Despawn methods hand instances
 * back to that same pool. Toast messages go through the same table and pool as the visual effects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DorteRia
{
    public static class SpawnStringIngameEffect
    {
        /// <summary>
        /// Keyed by the enum's int value; each value is the item name passed to Spawn.
        /// </summary>
        static Dictionary<int, string> dicSpawnStringType;

        /// <summary>
        /// Runs once, before any static member is used; Dictionary.Add throws on a repeated key, so
        /// a duplicate effect type would make the whole class fail to initialise.
        /// </summary>
        static SpawnStringIngameEffect()
        {
            dicSpawnStringType = new Dictionary<int, string>();
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__TOY_BALL_COLLISION_MGK, "eff_roll_the_toy_ball");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__ORNAMENT_CHIP_RED, "ChipRed");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__ORNAMENT_CHIP_YELLOW, "ChipYellow");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__ORNAMENT_CHIP_GREEN, "ChipGreen");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__ORNAMENT_CHIP_CYAN, "ChipCyan");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__ORNAMENT_CHIP_BLUE, "ChipBlue");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__ORNAMENT_CHIP_PURPLE, "ChipPurple");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__ORNAMENT_FIRE_WORK_1, "Firework1");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__ORNAMENT_FIRE_WORK_2, "Firework2");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__ORNAMENT_FIRE_WORK_3, "Firework3");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__BOUNDARY_TOY_BALL, "ToyBall");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__BOUNDARY_RAINBOW_BALL, "RainbowBall");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__TOY_BALL_COLLISION_MOUSE, "eff_collecting_toy_mouse");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__CELLEBRATION_BEST_SCORE_STAR, "eff_burst_star_ingame");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__TILE_OBSTACLE__GRASS_1, "GrassTile1");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__TILE_OBSTACLE__GRASS_2, "GrassTile2");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__TILE_OBSTACLE__SPRING_JAIL_1, "SpringJail1");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__TILE_OBSTACLE__SPRING_JAIL_2, "SpringJail2");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__TILE_OBSTACLE__SPRING_JAIL_3, "SpringJail3");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__TILE_OBSTACLE__BOX_1, "Box1");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__TILE_OBSTACLE__BOX_2, "Box2");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__TILE_OBSTACLE__BOX_3, "Box3");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__TILE_OBSTACLE__BOX_4, "Box4");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__TILE_OBSTACLE__BOX_5, "Box5");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__BOMB_BUFF_ROW, "HorizontalBomb");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__BOMB_BUFF_COLUMN, "VerticalBomb");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__BOMB_BUFF_CIRCLE, "RoundBomb");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__BOOSTER_1x4, "eff_1x4");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__BOOSTER_2x2, "eff_2x2");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__BOOSTER_3x3, "eff_3x3");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__BOOSTER_4x1, "eff_4x1");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__BOX_BOMB, "eff_boxpop");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__GRASS_BOMB, "eff_grasspop");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__SINGLE_TOY_BALL_COLLECT, "eff_topui_collect");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__TILE_HIGHLIGHT, "eff_tile_highlight");
            dicSpawnStringType.Add((int)IngameEffectType.INGAMEEFF__HINT_OUTLINE, "eff_hint_outline");

            // Toast entries share this table, and so the pool, with the effects above.
            dicSpawnStringType.Add((int)IngameEffectType.TOAST__LEVEL_CLEAR, "ToastMessageLevelClear");
            dicSpawnStringType.Add((int)IngameEffectType.TOAST__SHUFFLE, "ToastMessageShuffle");
        }

        public static string Get(IngameEffectType type)
        {
            // Unmapped types yield an empty string instead of throwing.
            if (false == dicSpawnStringType.ContainsKey((int)type))
            {
                return string.Empty;
            }

            return dicSpawnStringType[(int)type];
        }

        public static GameObject GetSpawnedObject(IngameEffectType type)
        {
            // The name comes from Get, so an unmapped type passes an empty string to Spawn.
            var result = PathologicalGames.PoolManager.PoolOfIngameEffects.Spawn(SpawnStringIngameEffect.Get(type));

            return result.gameObject;
        }

        public static void Despawn(Transform instance)
        {
            // Returns the instance to the in-game effect pool at once.
            PathologicalGames.PoolManager.PoolOfIngameEffects.Despawn(instance);
        }

        public static void Despawn(Transform instance, float seconds)
        {
            // Same as above, but the return happens after the given number of seconds.
            PathologicalGames.PoolManager.PoolOfIngameEffects.Despawn(instance, seconds);
        }

        public static bool IsEnablePool()
        {
            // Reports the PoolManager flag for this pool; the other methods here do not check it
            // themselves.
            return PathologicalGames.PoolManager.IsEnablePoolOfIngameEffects;
        }

        public static void DespawnAll()
        {
            // Returns every active instance of this pool, effects and toasts alike.
            PathologicalGames.PoolManager.PoolOfIngameEffects.DespawnAll();
        }
    }
}
