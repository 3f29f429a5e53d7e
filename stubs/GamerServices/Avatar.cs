// Stand-in for the Xbox 360 avatar system and its renderer: descriptions, a 71-bone skeleton that
// stays at rest, and a renderer that draws nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum AvatarBone
    {
        CollarRight = 8,
    }

    public enum AvatarAnimationPreset
    {
        Celebrate,
        Wave,
    }

    public enum AvatarRendererState
    {
        Loading,
        Ready,
    }

    /// <summary>
    /// Facial expression of an avatar.
    /// </summary>
    public struct AvatarExpression
    {
    }

    /// <summary>
    /// What an avatar looks like: a gamer's own, or a random one.
    /// </summary>
    public class AvatarDescription
    {
        /// <summary>
        /// The gamer whose avatar this is; null for a random one.
        /// </summary>
        readonly string gamertag;

        AvatarDescription(string gamertag)
        {
            this.gamertag = gamertag;
        }

        public static AvatarDescription CreateRandom()
        {
            return new AvatarDescription(null);
        }

        /// <summary>
        /// Completes at once with the gamer's avatar.
        /// </summary>
        public static IAsyncResult BeginGetFromGamer(Gamer gamer, AsyncCallback callback, object state)
        {
            TaskCompletionSource<AvatarDescription> source = new TaskCompletionSource<AvatarDescription>(state);
            source.SetResult(new AvatarDescription(gamer.Gamertag));
            if (callback != null)
            {
                callback(source.Task);
            }
            return source.Task;
        }

        public static AvatarDescription EndGetFromGamer(IAsyncResult result)
        {
            return ((Task<AvatarDescription>)result).Result;
        }
    }

    /// <summary>
    /// Draws an avatar; this stand-in draws nothing.
    /// </summary>
    public class AvatarRenderer : IDisposable
    {
        /// <summary>
        /// 71 bones, each bone's parent before it; the root has none.
        /// </summary>
        static readonly ReadOnlyCollection<int> parentBones =
            new ReadOnlyCollection<int>(Enumerable.Range(0, 71).Select(bone => bone == 0 ? -1 : (bone - 1) / 2).ToArray());

        public AvatarRenderer(AvatarDescription description)
        {
        }

        public ReadOnlyCollection<int> ParentBones
        {
            get { return parentBones; }
        }

        public Matrix World { get; set; }

        public Matrix View { get; set; }

        public Matrix Projection { get; set; }

        public AvatarRendererState State
        {
            get { return AvatarRendererState.Ready; }
        }

        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
        }

        /// <summary>
        /// This stand-in holds no graphics resources, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A preset animation; this stand-in holds every bone at rest.
    /// </summary>
    public class AvatarAnimation
    {
        readonly ReadOnlyCollection<Matrix> boneTransforms =
            new ReadOnlyCollection<Matrix>(Enumerable.Repeat(Matrix.Identity, 71).ToArray());

        public AvatarAnimation(AvatarAnimationPreset preset)
        {
        }

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
        }

        public ReadOnlyCollection<Matrix> BoneTransforms
        {
            get { return boneTransforms; }
        }

        public AvatarExpression Expression
        {
            get { return new AvatarExpression(); }
        }
    }
}
