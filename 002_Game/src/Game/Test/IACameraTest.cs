/*
 * Test scene that loads the character and cloth design tables, builds one character from the
 * serialized ids, places it at _modelPos and gives it a skirt controller driven by a curve and the
 * model camera. On scene start one coroutine runs both steps through a CoroutineAggregator.
 * LoadCharAvg reads the tables that GetDesign caches.
 */
using UnityEngine;
using System.Collections;

using TitanUtil;

using Game.Core.Common;
using Game.Core.Scene;
using Game.Core.Form;
using Game.Form.Table;
using Game.Form.Row;
using Game.Core.Model.Character;
using Game.Interaction;
using Game.Gui.Panel;

namespace Game.Test
{
  public class IACameraTest : SceneBase
  {
    [SerializeField]
    int _charId;
    [SerializeField]
    int _clothesId;

    [SerializeField]
    Transform _modelPos;
    [SerializeField]
    Camera _modelCamera;
    [SerializeField]
    Camera _uiCamera;

    PanelInteraction _panelInteraction;
    CharacterDesignTable _charTable;
    ClothDesignTable _clothesTable;
    CharCtrl _charCtrller;

    SkirtController _skirtCtrller;

    /// <summary>
    /// Defaults to a straight ramp from 0 to 1 over 0 to 1; it is passed to the skirt controller
    /// unchanged.
    /// </summary>
    [SerializeField]
    AnimationCurve _skirtCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);

    protected override void OnSceneAwake()
    {
    }
    protected override void OnSceneStart()
    {
      StartCoroutine(LoadAssets());
    }
    protected override void OnSceneUpdate()
    {
    }
    protected override void OnSceneEnabled()
    {
    }
    protected override void OnSceneDisabled()
    {
    }
    protected override void OnSceneDestroy()
    {
    }
    protected override void OnSceneSwitched()
    {
    }

    IEnumerator LoadAssets()
    {
      CoroutineAggregator aggregator = new CoroutineAggregator();
      aggregator.AddCoroutine(GetDesign(), 0);

      aggregator.AddCoroutine(LoadCharAvg(), 1);

      var coroutineEnum = aggregator.ExecuteAll();
      while(coroutineEnum.MoveNext())
        yield return null;
    }
    IEnumerator LoadCharAvg()
    {
      // Stops with nothing built when either id has no design row.
      CharacterDesignData charData = _charTable.GetDesignData(_charId);
      if(charData == null)
        yield break;
      ClothDesignData clothesData = _clothesTable.GetDesignData(_clothesId);
      if(clothesData == null)
        yield break;

      bool _hasSkirt = clothesData.skirt;


      // Part and controller names are derived from the avg model name. For example, a model name
      // of m01 gives a base part m01_00000_body and a controller m01_controller_00.
      CharBuilder builder = new CharBuilder(CharType.Avg, charData.avgModelName);
      builder.AddPartToBuild(CharPartType.Base, string.Format("{0}_00000_body", charData.avgModelName));
      builder.AddPartToBuild(CharPartType.Body, clothesData.model);
      builder.AddPartToBuild(CharPartType.Face, charData.avgFace);
      builder.AddPartToBuild(CharPartType.Hair, charData.avgHair);
      builder.SetAnimCtrller(string.Format("{0}_controller_00", charData.avgModelName));

      BuildCharRequest req = builder.Build();

      while(!req.IsDone)
        yield return null;

      // On a build error the exception is logged and the character is not placed.
      if(req.CharException != null)
      {
        Log.Error("{0}", req.CharException.ToString());
        yield break;
      }

      _charCtrller = req.CharCtrl;
      _charCtrller.transform.parent = _modelPos;
      _charCtrller.transform.position = _modelPos.position;
      _charCtrller.transform.rotation = _modelPos.rotation;

      _charCtrller.AlterMainMaterial(CharPartType.Body, clothesData.cloth, true);

      // get skirt collider from character post config file
      Transform boneSkirt = _charCtrller.ColliderSkirt ? _charCtrller.ColliderSkirt.transform : null;
      // ask skirt controller
      if(boneSkirt != null)
      {
        // The controller is added only when the character has a skirt collider. skirtEnable still
        // follows the clothes data, so clothes without a skirt get a disabled controller.
        _skirtCtrller = boneSkirt.gameObject.AddComponent<SkirtController>();
        _skirtCtrller.skirtEnable = _hasSkirt;
        _skirtCtrller.SetCurve(_skirtCurve);
        _skirtCtrller.SetCamera(_modelCamera);
      }
      
      // set character layer to model layer
      foreach(Transform t in _charCtrller.transform)
      {
        // Only the direct children of the character root take the layer of _modelPos; deeper
        // descendants keep their own layer.
        t.gameObject.layer = _modelPos.gameObject.layer;
      }

    }
    /// <summary>
    /// Queues each table for preload only when it is not already available, then waits until the
    /// manager reports Ready before caching both tables.
    /// </summary>
    IEnumerator GetDesign()
    {
      DesignTableManager tableManager = SingletonBase<DesignTableManager>.Instance;
      // get char design table
      if(tableManager.GetDesignTable<CharacterDesignTable>() == null)
      {
        tableManager.AddPreloadDesignTable("character", false);
      }

      // get cloth design table
      if(tableManager.GetDesignTable<ClothDesignTable>() == null)
      {
        tableManager.AddPreloadDesignTable("cloth", false);
      }

      while(!tableManager.Ready)
        yield return null;

      // cache design table
      _charTable = tableManager.GetDesignTable<CharacterDesignTable>();
      _clothesTable = tableManager.GetDesignTable<ClothDesignTable>();
    }
  }
}
