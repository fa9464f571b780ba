/*
 * Plays a full-screen transition for a dungeon reward type: it shows the panel, plays the Spine
 * animation with the skin named after the type, plays a sound named by each animation event and
 * hides the panel when the animation ends.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class SceneTransform : MonoBehaviour {

	public UIPanel m_panel;

	public SkeletonAnimation m_spine;

	public void Show(EADungeonRewardPopup.Type type, System.Action closeCallback) {
		if(m_panel) {
			m_panel.cachedGameObject.SetActive(true);
		}
		if(m_spine && type != EADungeonRewardPopup.Type.None) {
			// The skin name is the enum name in lowercase. For None no animation plays and the
			// panel stays visible.
			m_spine.initialSkinName = type.ToString().ToLower();
			m_spine.Initialize(true);
			m_spine.state.SetAnimation(0, "animation", false);
			m_spine.state.End += (state, trackIndex) => {
				Hide();
			};
			// closeCallback runs on every Spine event, so an animation with two events calls it
			// twice.
			m_spine.state.Event += delegate(Spine.AnimationState state, int trackIndex, Spine.Event e) {
				SoundManager.instance.PlaySound(SoundManager.SoundType.effect, e.String, false);
				if(closeCallback != null) {
					closeCallback();
				}
			};
		}
	}

	public void Hide() {
		if(m_panel) {
			m_panel.cachedGameObject.SetActive(false);
		}
	}

}
