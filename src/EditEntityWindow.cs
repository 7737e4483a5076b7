/*
 * Two NGUI components edit one entity in the EditEntity window. EditEntityWindow binds its child
 * widgets in the constructor. SetEntity must then supply the entity before the window is shown or
 * a slider moves, because OnShow and both slider handlers read it. NGuiEditEntityMove sits on a
 * checkbox and fetches that same entity from the window; while it is checked, the W, A, S, D and
 * Space keys nudge the entity's moveVec each frame.
 */
using UnityEngine;



public class NGuiEditEntityMove : MonoBehaviour
{
	private GameManager gameManager;
	private Entity entityClicked;
	private UICheckbox checkBoxMove;

	protected void Awake()
	{
		gameManager = (GameManager)FindObjectOfType(typeof(GameManager));
		checkBoxMove = GetComponent<UICheckbox>();
	}

	protected void OnDisable()
	{
		// Resets the checkbox and the entity, so a disabled panel stops moving the entity and the
		// next click starts from unchecked.
		checkBoxMove.isChecked = false;
		if (entityClicked != null)
		{
			entityClicked.IsMoving = false;
			entityClicked = null;
		}
	}

	protected void OnClick()
	{
		if (checkBoxMove.isChecked)
		{
			// The entity is whatever SetEntity last gave the EditEntity window; if none was set,
			// the next line throws.
			entityClicked = gameManager.windowManager.GetWindow<EditEntityWindow>(EnumNGUIWindow.EditEntity.ToString()).GetEntity();
			entityClicked.IsMoving = true;
		}
		else
		{
			entityClicked.IsMoving = false;
			entityClicked = null;
		}
	}

	protected void Update()
	{
		if (entityClicked != null)
		{
			if (Input.GetKey(KeyCode.W))
			{
				// Each frame a key is held adds 0.1 along the entity's own axis, so 30 held frames
				// add 3 units.
				entityClicked.moveVec += entityClicked.transform.forward * 0.1f;
			}
			if (Input.GetKey(KeyCode.S))
			{
				entityClicked.moveVec -= entityClicked.transform.forward * 0.1f;
			}
			if (Input.GetKey(KeyCode.A))
			{
				entityClicked.moveVec -= entityClicked.transform.right * 0.1f;
			}
			if (Input.GetKey(KeyCode.D))
			{
				entityClicked.moveVec += entityClicked.transform.right * 0.1f;
			}
			if (Input.GetKey(KeyCode.Space))
			{
				entityClicked.moveVec.y += 0.1f;
			}
		}
	}
}

public class EditEntityWindow : NGuiWindowPanel, INGuiButtonOnClick
{
	private Entity entity;
	private Transform goDeleteEntity;
	private Transform btnClose;
	private UISlider sliderYaw;
	private UISlider sliderHealth;
	private UILabel lblYawValue;
	private UILabel lblHealthValue;

	public EditEntityWindow()
		: base(EnumNGUIWindow.EditEntity)
	{
		sliderYaw = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.EditEntity).Find("sldYaw").GetComponent<UISlider>();
		sliderYaw.onValueChange += OnYawChanged;
		lblYawValue = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.EditEntity).Find("lblYawDegree").GetComponent<UILabel>();
		sliderHealth = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.EditEntity).Find("sldHealth").GetComponent<UISlider>();
		sliderHealth.onValueChange += OnHealthChanged;
		lblHealthValue = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.EditEntity).Find("lblHealthValue").GetComponent<UILabel>();
		goDeleteEntity = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.EditEntity).Find("btnDeleteEntity");
		goDeleteEntity.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;
		btnClose = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.EditEntity).Find("btnClose");
		btnClose.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;
	}

	public void SetEntity(Entity _e)
	{
		entity = _e;
		// Yaw from 0 to 360 degrees maps to the slider's 0 to 1 range: a moveYaw of 90 gives 0.25.
		sliderYaw.sliderValue = entity.moveYaw / 360f;
		if (entity is Entity2)
		{
			Entity2 entityAlive = (Entity2)(object)_e;
			// Each health point is one slider step: with a maximum of 100 and Health 40, the value
			// is 0.4.
			sliderHealth.numberOfSteps = entityAlive.GetMaxHealth();
			sliderHealth.sliderValue = (float)entityAlive.Health / (float)entityAlive.GetMaxHealth();
		}
		else
		{
			// For an entity that is not an Entity2, the slider shows zero with no steps.
			sliderHealth.sliderValue = 0f;
			sliderHealth.numberOfSteps = 0;
		}
		SetYawText();
		SetHealthText();
	}

	public Entity GetEntity()
	{
		return entity;
	}

	private void SetYawText()
	{
		// Shows one decimal place, so 90 displays as 90.0.
		lblYawValue.text = string.Format("{0:F1}", entity.moveYaw);
	}

	private void SetHealthText()
	{
		int num = 0;
		if (entity is Entity2)
		{
			num = ((Entity2)(object)entity).Health;
		}
		lblHealthValue.text = string.Format("{0}", num);
	}

	public override void OnShow()
	{
		base.OnShow();
		NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.EditEntity).Find("lblEntityName").GetComponent<UILabel>().text = entity.name;
	}

	public void OnYawChanged(float _v)
	{
		// Reverses SetEntity's mapping, so 0.25 becomes 90 degrees, and keeps the current
		// MotionCode.
		entity.SetMoveYaw(360f * _v, entity.MotionCode);
		SetYawText();
	}

	public void OnHealthChanged(float _v)
	{
		if (entity is Entity2)
		{
			((Entity2)(object)entity).Health = (int)GameUtils.Lerp(_v * (float)((Entity2)(object)entity).GetMaxHealth(), 1f);
			SetHealthText();
		}
	}

	public void NGuiButtonOnClick(Transform _t)
	{
		// The two buttons are told apart by the Transform references saved in the constructor.
		if (_t == btnClose)
		{
			WindowManager.Close(this);
		}
		else if (_t == goDeleteEntity)
		{
			// Marks the entity for unloading and, for an Entity2, sets a kill timeout of
			// int.MaxValue before closing.
			entity.MarkToUnload();
			if (entity is Entity2)
			{
				((Entity2)(object)entity).SetKillTimeout(int.MaxValue);
			}
			WindowManager.Close(this);
		}
	}
}
