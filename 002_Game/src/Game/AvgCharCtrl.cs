/*
 * Wraps one character controller and its design data for story scenes, passing activity, transform
 * and animator queries through to the controller. PlayAnimation turns an expression id into a face
 * material through the expression table, then drives the animator according to the design data's
 * avg type. AlterClothes swaps the material on the body or base part.
 */
using UnityEngine;
using Game.Core.Model.Character;
using Game.Core.Form;
using Game.Form.Table;
using Game.Core.Common;
using Game.Form.Row;

namespace Game
{
	namespace Avg
	{
		public  class AvgCharCtrl
		{
			private CharCtrl _charCtrl = null;
			private CharacterDesignData _designData = null;
			private AvgType _avgType;

			/// <summary>
			/// Reads avgType from the design data, so designData must not be null; the type stored
			/// here decides how PlayAnimation drives the animator.
			/// </summary>
			public AvgCharCtrl(CharCtrl charCtrller,CharacterDesignData designData)
			{
				_charCtrl = charCtrller;
				_designData = designData;
				_avgType = (AvgType)designData.avgType;
			}

			/// <summary>
			/// The wrapper members below return null or false, or do nothing, when no controller is
			/// attached.
			/// </summary>
			private GameObject gameObject
			{
				get
				{
					if(_charCtrl != null)
						return _charCtrl.gameObject;
					return null;
				}
			}

			public CharCtrl CharCtrl
			{
				get{return _charCtrl;}
			}

			public Transform transform
			{
				get
				{
					if(gameObject != null)
					{
						return gameObject.transform;
					}
					return null;
				}
			}

			public Animator Animator
			{
				get
				{
					if(_charCtrl != null)
						return _charCtrl.Animator;
					return null;
				}
			}

			public bool AnimCtrllerClipsOverridability
			{
				get
				{
					if(_charCtrl != null)
						return _charCtrl.AnimCtrllerClipsOverridability;
					return false;
				}

				set
				{
					if(_charCtrl != null)
						_charCtrl.AnimCtrllerClipsOverridability = value;
				}
			}

			public bool activeInHierarchy
			{
				get
				{
					if(gameObject != null)
					{
						return gameObject.activeInHierarchy;
					}
					return false;
				}
			}

			/// <summary>
			/// Reads the legacy Animation component's playing flag, not the Animator state.
			/// </summary>
			public bool AniIsPlaying
			{
				get
				{
					if(_charCtrl != null)
					{
						return _charCtrl.animation.isPlaying;
					}
					return false;
				}
			}

			public void Destroy()
			{
				if(gameObject != null)
				{
					GameObject.Destroy(gameObject);
				}
			}

			public void SetActive(bool active)
			{
				if(gameObject != null)
				{
					gameObject.SetActive(active);
				}
			}

			/// <summary>
			/// Ids of zero or below, or ids missing from the table, leave the character unchanged;
			/// past that point it expects a controller and design data.
			/// </summary>
			public void PlayAnimation(int expressionID)
			{
				string expression = "idle";
				if(expressionID <= 0)
				{
					return;
				}
				if(expressionID > 0)
				{
					ExpressionDesignTable expTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ExpressionDesignTable>();
				    ExpressionDesignData expData = expTable.GetDesignData(expressionID);
					if(expData == null)
					{
						return;
					}
					expression = expData.expression;
				}
				// Example: expression "smile_01" with avgFace "f1" gives "f1_smile01"; if that
				// face material is missing, "f1_normal01" is tried instead.
				expression = expression.Replace("_",string.Empty);
				string expressionName = string.Format("{0}_{1}",_designData.avgFace,expression);
				if(!_charCtrl.HasMaterialToAlter(CharPartType.Face,expressionName))
				{
					expressionName = string.Format("{0}_{1}",_designData.avgFace,"normal01");
				}
				if(_charCtrl.HasMaterialToAlter(CharPartType.Face,expressionName))
				{
					_charCtrl.AlterMainMaterial(CharPartType.Face,expressionName,true);
				}
				if(expressionName.EndsWith("normal01"))
				{
					expression = "idle";
				}

				Animator animator = _charCtrl.Animator;
				// Fake2D passes the raw id to Emote and fires DoChange even after the normal01
				// fallback; Paper plays "idle" for that fallback and "s_idle" otherwise.
				switch(_avgType)
				{
					case AvgType.Fake2D:
						animator.SetInteger("Emote",expressionID);
						animator.SetTrigger("DoChange");
						break;
					case AvgType.Paper:
						if(expression == "idle")
						{
							animator.Play(expression);
						}
						else
						{
							animator.Play("s_idle");
						}
						break;
				}
			}

			/// <summary>
			/// Uses Body when the character has one, else Base; an empty or unknown skin falls back
			/// to the part name plus "_01", and nothing changes if that is missing too.
			/// </summary>
			public void AlterClothes(string skinName)
			{
				CharPartType part = CharPartType.Body;
				if(!_charCtrl.IsComposedBy(CharPartType.Body))
				{
					part = CharPartType.Base;
				}

				if(string.IsNullOrEmpty(skinName) || !_charCtrl.HasMaterialToAlter(part,skinName))
				{
					skinName = string.Format("{0}_01",_charCtrl.GetPartName(part));
				}

				if(_charCtrl.HasMaterialToAlter(part,skinName))
				{
					_charCtrl.AlterMainMaterial(part,skinName,true);
				}
			}

			public void AttachAnimCtrller( RuntimeAnimatorController animCtrller)
			{
				if(_charCtrl != null)
					_charCtrl.AttachAnimCtrller(animCtrller);
			}
		}
	}
}
