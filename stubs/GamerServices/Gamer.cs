// Stand-in for Xbox Live's signed-in profiles: local profiles only, signed in through Guide.ShowSignIn.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A player profile.
    /// </summary>
    public abstract class Gamer
    {
        static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        protected Gamer(string gamertag)
        {
            Gamertag = gamertag;
        }

        public string Gamertag { get; }

        /// <summary>
        /// The profiles signed in on this machine; empty until Guide.ShowSignIn.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }
    }

    /// <summary>
    /// A profile signed in on one controller.
    /// </summary>
    public class SignedInGamer : Gamer
    {
        internal SignedInGamer(PlayerIndex index, string gamertag)
            : base(gamertag)
        {
            PlayerIndex = index;
            Privileges = new GamerPrivileges();
        }

        public PlayerIndex PlayerIndex { get; }

        public GamerPrivileges Privileges { get; }
    }

    /// <summary>
    /// What a signed-in profile may do.
    /// </summary>
    public class GamerPrivileges
    {
        public bool AllowPurchaseContent
        {
            get { return true; }
        }
    }

    /// <summary>
    /// The signed-in profiles, by controller.
    /// </summary>
    public class SignedInGamerCollection : IEnumerable<SignedInGamer>
    {
        readonly List<SignedInGamer> gamers = new List<SignedInGamer>();

        /// <summary>
        /// The profile signed in on that controller, or null.
        /// </summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get { return gamers.Find(g => g.PlayerIndex == index); }
        }

        internal void SignIn(PlayerIndex index, string gamertag)
        {
            if (this[index] == null)
            {
                gamers.Add(new SignedInGamer(index, gamertag));
            }
        }

        public IEnumerator<SignedInGamer> GetEnumerator()
        {
            return gamers.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
