/*
 * Identifies follower roles by fixed integers from 0 to 12, plus two negative values, Keep (-2)
 * and None (-1).
 */
using UnityEngine;

public enum FollowerModel : int {
    Keep = -2,
    None = -1,
    Farmer = 0,
    Miner = 1,
    Lovemaker = 2,
    Cannibal = 3,
    Settler = 4,
    Hunter = 5,
    Warrior = 6,
    Socialiser = 7,
    SpearFisher = 8,
    FishFeeder = 9,
    Terraformer = 10,
    Builder = 11,
    Priest = 12,
}
