// Stand-in for the Xbox 360's gamer services component. Each frame it pumps the controller stand-in.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Keeps the gamer services running; here it sets the virtual controller from the keyboard.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            VirtualController.Pump();
            base.Update(gameTime);
        }
    }
}
