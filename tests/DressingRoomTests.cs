using System.Collections.Generic;
using System.Linq;
using Game.Backpack;
using Game.Core.Scene;
using Game.Form;
using Game.Form.Row;
using Game.Form.Table;
using Game.Play;
using Game.Play.Clothes;
using Game.Scene.SubScene;
using UnityEngine;
using Xunit;
using static Tests.DesignTables;

namespace Tests
{
    // Job: the dressing room. SubSceneDressingRoom lists PlayerClothes' owned outfits and changes the worn one;
    // the outfit list's reply looks at the current scene for level-up notices, so the test makes the dressing
    // room (not woken: it has no prefab here) the current scene.
    public class DressingRoomTests : LoggedInGame
    {
        public DressingRoomTests()
        {
            ServerPlayer.CharId = 1;
            ServerPlayer.ClothesId = 1;
            ServerPlayer.OwnedClothes[1] = 1;
            ServerPlayer.OwnedClothes[7] = 2;
            Items(new ItemDesignData { id = 1, type = (int)ItemType.Clothes, foreignId = 11, maxLevel = 3 },
                new ItemDesignData { id = 7, type = (int)ItemType.Clothes, foreignId = 17, maxLevel = 3 });
            DesignTables.Install(DesignFileName.DESIGN_CLOTH, typeof(ClothDesignTable),
                new[] { new ClothDesignData { id = 11, charID = 1 }, new ClothDesignData { id = 17, charID = 1 } });
            var room = new GameObject("dressing_room");
            room.SetActive(false);
            SceneManager.Instance.RegisterCurScene(room.AddComponent<SubSceneDressingRoom>());
        }

        [Fact]
        public void DressingRoomListsTheOwnedOutfitsOnceAndChangesTheWornOne()
        {
            PlayerClothes clothes = Player.Instance.PlayerClothes;
            var events = new List<ClothesEvent>();
            clothes.Event.AddListener(ClothesEventType.CLOTHES_UPDATE, events.Add);
            clothes.Event.AddListener(ClothesEventType.CLOTHES_ON_CHANGE, events.Add);

            Assert.Null(Done(clothes.SendClothesReq()).Error);
            Assert.Equal(ClothesEventType.CLOTHES_UPDATE, Assert.Single(events).EventType);
            Assert.Equal(new[] { 1, 7 }, clothes.ClothesList.Select(c => c.ItemId));
            Assert.Equal(17, clothes.ClothesList[1].ClothesId);
            Assert.Equal(2, clothes.GetClothesLevel(7));
            Assert.Equal(1, clothes.CurClothesItemId);
            int asked = 0;
            Server.RequestReceived += r => { if (r.index == 13) asked++; };
            Assert.True(clothes.SendClothesReq().IsDone);

            Assert.Null(Done(clothes.SendChangeClothesReq(7)).Error);
            Assert.Equal(7, events[1].Value);
            Assert.Equal(7, clothes.CurClothesItemId);
            Assert.Equal(7u, ServerPlayer.ClothesId);
            Assert.Equal(1, asked);
        }

        [Fact]
        public void AnOutfitNotOwnedIsRefusedWithAMessageAndTheWornOneStays()
        {
            SceneGlobal global = GlobalScene.Build();
            PlayerClothes clothes = Player.Instance.PlayerClothes;
            Done(clothes.SendClothesReq());
            object shown = null;
            clothes.Event.AddListener(ClothesEventType.CLOTHES_ON_CHANGE, e => shown = e.Value);

            var req = Done(clothes.SendChangeClothesReq(9));
            Assert.Equal(ClothesExceptionNo.RPC_UNKNOWN_ERROR, req.Error.No);
            Assert.Equal("DoesntOwnClothes", GlobalScene.ShownMessage(global));
            Assert.Equal(1, shown);
            Assert.Equal(1, clothes.CurClothesItemId);
            Assert.Equal(1u, ServerPlayer.ClothesId);
        }
    }
}
