/*
 * Updates the player status bar: level, quota, gem and gold labels, plus an experience bar with a
 * light marker at its tip. Awake records the bar's full width and its left x position. The
 * experience code scales the bar from those saved values, so the bar must be at full width when
 * Awake runs. Pressing the quota hint label passes the press state to onPressCollider, if one is
 * set. The experience cap for a level comes from LevelDesignTable.
 */
using Game.Core.Common;
using Game.Core.Form;
using Game.Core.Extension;
using Game.Form.Table;
using UnityEngine;

namespace Game
{
    namespace Gui
    {
        namespace Component
        {
            public sealed class LevelInfoBar : MonoBehaviour
            {
                public delegate void OnPressCollider(bool state);

                public UILabel levelLabel;
                public UILabel expLabel;
                public UILabel quotaLabel;
                public UILabel quotaHintLabel;
                public UILabel gemLabel;
                public UILabel goldLabel;
                public UISprite expBar;
                public UISprite expLight;
                /// <summary>
                /// Full bar width captured in Awake. Every update scales from this value, never
                /// from the current width.
                /// </summary>
                private int _expBarWidth;
                /// <summary>
                /// Left x position of the bar. The light is parked here whenever the bar is hidden.
                /// </summary>
                private float _expBarX;

                /// <summary>
                /// May stay null; the press handler checks for that before calling.
                /// </summary>
                public OnPressCollider onPressCollider;

                private void Awake()
                {
                    _expBarWidth = expBar.width;
                    _expBarX = expBar.gameObject.transform.localPosition.x;

                    // СИ║уЈГжЌ┤ТЋ░жЄЈТаЄуГЙТи╗тіау╗ЈжфїтЇАу╗Њу«ЌУ»┤ТўјуџёТЈљуц║
                    UJUIEventListener tmpListener = quotaHintLabel.gameObject.AddComponent<UJUIEventListener>();
                    // state is true on press and false on release, and it is passed through
                    // unchanged.
                    tmpListener.onPress = (GameObject go, bool state) =>
                    {
                        if (onPressCollider != null)
                        {
                            onPressCollider(state);
                        }
                    };
                }

                private void OnEnable()
                {

                }

                private void OnDisable()
                {
                    if (GameRuntime.IsShuttingDown)
                    {
                        return;
                    }
                }

                private void OnApplicationPause(bool pauseStatus)
                {
                    
                }


				#region APIТјЦтЈБ
                public void UpdateLevelLabel(int level)
                {
                    levelLabel.text = string.Format("LEVEL {0}", level);
                }

                public void UpdateExpLabel(int level, int exp)
                {
                    // Level 0 skips the update, so the bar keeps its previous fill.
                    if(level == 0)
                    {
                        return;
                    }
                    LevelDesignTable designTable = DesignTableManager.Instance.GetDesignTable<LevelDesignTable>();
                    // The cap is the exp field of the row for this level.
                    int expMax = designTable.GetDesignData(level).exp;
                    UpdateExpBar(exp, expMax);
                }

                private void UpdateExpBar(int exp, int expMax)
                {
                    // Fraction of the cap. Example: 150 of 1000 gives 0.15. With a bar 300 wide,
                    // the width becomes 45 and the light sits 45 to the right of the bar's start.
                    float value = (float)exp / expMax;
                    Vector3 lightPos = expLight.gameObject.transform.localPosition;
                    // Below 3% the bar is hidden and the light is parked at the bar's start.
                    // Example: 20 of 1000 gives 0.02.
                    if (value < 0.03f)
                    {
                        expBar.gameObject.SetActive(false);
                        lightPos.x = _expBarX;
                    }
                    else
                    {
                        expBar.gameObject.SetActive(true);
                        // The int cast truncates: 300 × 0.155 = 46.5 becomes 46.
                        expBar.width = (int)(_expBarWidth * value);
                        lightPos.x = _expBarX + expBar.width;
                    }
                    expLight.gameObject.transform.localPosition = lightPos;
                }

                public void UpdateQuotaHintLabel(string text)
                {
                    quotaHintLabel.text = text;
                }

                public void UpdateQuotaLabel(int quota)
                {
                    quotaLabel.text = quota.ToString();
                }

                public void UpdateGemLabel(long balance)
                {
                    gemLabel.text = balance.ToString();
                }

                public void UpdateGoldLabel(long balance)
                {
                    goldLabel.text = balance.ToString();
                }
                #endregion
            }
        }
    }
}
