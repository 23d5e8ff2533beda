/*
 * Immutable record: id, amount and totalAmount are readonly, set once by the constructor with no
 * checks.
 */
using UnityEngine;
namespace TordeRel.AdProvider
{
    public class PlayerReward
    {
        public readonly string id;
        public readonly int amount;
        public readonly int totalAmount;

        public PlayerReward(string id, int amount, int totalAmount)
        {
            this.id = id;
            this.amount = amount;
            this.totalAmount = totalAmount;
        }
    }



}
