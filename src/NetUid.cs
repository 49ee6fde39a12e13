/*
 * Wraps an integer network id, either drawn at random or taken from a message, which peers compare
 * to match copies of the same object.
 */
using UnityEngine;
using System;


namespace Oblerio
{
    [Serializable]
    public class NetUid
    {
        /// <summary>
        /// Shared by all instances. Next returns a value from zero up to, but not including,
        /// int.MaxValue.
        /// </summary>
        private static readonly System.Random random = new System.Random();

        [SerializeField]
        [HideInInspector]
        int val;

        public NetUid() {
            val = random.Next();
        }

        public NetUid(int uid) {
            // Negative ids are flipped, so both 5 and -5 give 5.
            val = uid > 0 ? uid : -uid;
        }

        public int Value {
            get {
                return val;
            }
        }

        public override bool Equals(object obj) {
            if (obj is NetUid) return ((NetUid)obj).val == this.val;
            return false;
        }

        public override string ToString() {
            return Value.ToString();
        }
    }
}
