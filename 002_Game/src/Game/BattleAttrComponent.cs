using UnityEngine;
using Game.Play.Attrs;

namespace Game
{
	namespace Gui
	{
		namespace Component
		{
			public class BattleAttrComponent : MonoBehaviour
			{
				[SerializeField]
				private UILabel  _valueLabel;
                [SerializeField]
                private BattleAttrType _type = BattleAttrType.Attack;
				
				public BattleAttrType Type{ get{ return _type;}}
				
				/// <summary>
				/// Does nothing when no label is assigned.
				/// </summary>
				public void SetValue(int value)
				{
					if(_valueLabel == null)
					{
						return;
					}
					_valueLabel.text = value.ToString();
				}

				// Use this for initialization
				void Awake () 
				{
			    }

				// Use this for initialization
				void Start () 
				{
			    }
	
				// Update is called once per frame
				void Update () 
				{
			    }
			}
		}
	}
}
