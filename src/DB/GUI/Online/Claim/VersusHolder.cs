/*
 * A top-centered versus bar shows the local player on one side and the opponent on the other, with
 * a versus sprite in between. The player's side is filled at construction from NetworkPlayer and
 * the current lobby's car, so OnlineLobby.current must be set first. The opponent's side stays
 * empty until FillOpponentHolder supplies a name, rating, platform and car.
 */
using DB.Cars;
using LanteTra;
using LanteTra.Network.ServerApi;
using LanteTra.UI;
using LanteTra.UI.Font;

namespace DB.GUI.Online.Claim
{
    public class VersusHolder : TexturedRect
    {
        Atlas onlineAtlas;
        VersusPlayerHolder playerHolder;
        VersusPlayerHolder opponentHolder;

        public VersusHolder()
        {
            BaseInit();
            CreatePlayerHolder();
            CreateOpponentHolder();
        }

        void BaseInit()
        {
            onlineAtlas = LanteTra.UI.Atlas.LockTemporary("texture/gui/atlas/online/", "online");
            Style("width:1.32sh;height:0.1236sh;center:0.0sh;top:0.05sh;z-index:100;color:#000a;").AppendToRoot();

            // z-index 50 places the versus sprite above the two player holders at the center of
            // the bar.
            Element versus = new TexturedRect().SetSprite(onlineAtlas["lobby.versus"], SpriteSetMode.textureAndSize).Style("center:0px;middle:0px;z-index:50;").SetOuter(true).AppendTo(this);
        }

        void CreatePlayerHolder()
        {
            playerHolder = new VersusPlayerHolder(false).AppendTo(this) as VersusPlayerHolder;
            // The local player's platform is always passed as "android".
            playerHolder.SetPlayerData(DB.Online.NetworkPlayer.name, DB.Online.NetworkPlayer.rating, "android");
            playerHolder.SetCar(Environments.OnlineLobby.current.playerCar);
        }


        public void UpdatePlayerHolder()
        {
            UnityEngine.Debug.Log("Update player rating " + DB.Online.NetworkPlayer.rating);
            // Only the name and rating are re-read; the car shown stays as it was set at
            // construction.
            playerHolder.SetPlayerData(DB.Online.NetworkPlayer.name, DB.Online.NetworkPlayer.rating, "android");
        }


        public void CreateOpponentHolder()
        {
            opponentHolder = new VersusPlayerHolder(true).AppendTo(this) as VersusPlayerHolder;
        }

        public void FillOpponentHolder(Car car, string playerName, int rating, string platform)
        {
            opponentHolder.SetPlayerData(playerName, rating, platform);
            opponentHolder.SetCar(car);
        }

        
    }
}
