/*
 * Drives sky, fog, sun, moon, cloud and water visuals from the world clock: one day is 24000 units
 * of worldTime, and the time of day is worldTime mod 24000 divided by 24000. Each
 * UpdateEnvironment call passes the local player to the color spectrums and moves the sky and
 * ground planes under the player. At most once per timer interval, it also sets the fog, the sun
 * and moon lights and the cloud textures. UpdateSkyColors refreshes world.skyLight and material
 * colors, and UpdateSunAndMoon reads that skyLight.
 */
using System;
using UnityEngine;

public class WorldEnvironment {
	private World world;
	private WorldGameObject worldGameObject;
	private CountdownTimer updateTimer = new CountdownTimer(0.1f);
	private WorldColorSpectrums colorSpectrums;

	public WorldEnvironment(WorldGameObject _worldGameObject, World _world, IBiomeProvider _biomeProvider) {
		this.world = _world;
		this.worldGameObject = _worldGameObject;
		// The sun light renders layers at five bit positions from GameConstants, and the moon
		// light renders the same layers except BitIndexA.
		this.worldGameObject.m_LightSun.light.cullingMask = (1 << GameConstants.InitialState | 1 << GameConstants.BitIndexA | 1 << GameConstants.BitIndexB | 1 << GameConstants.BitIndexE | 1 << GameConstants.BitIndexF);
		this.worldGameObject.m_LightMoon.light.cullingMask = (1 << GameConstants.InitialState | 1 << GameConstants.BitIndexB | 1 << GameConstants.BitIndexE | 1 << GameConstants.BitIndexF);
		this.colorSpectrums = new WorldColorSpectrums(this.world, _biomeProvider);
	}

	public void UpdateEnvironment() {
		EntityPlayer entityPlayer = this.world.GetLocalPlayer();
		if (entityPlayer == null) {
			return;
		}
		this.colorSpectrums.Update(entityPlayer);
		// Fog and lights refresh only when the 0.1 interval timer has run out, while the sky and
		// ground planes below follow the player on every call.
		if (Camera.main != null && this.updateTimer.HasPassed()) {
			this.updateTimer.Restart();
			Color color = this.CalcFogColor(1f, true);
			RenderSettings.fogColor = color;
			Camera.main.backgroundColor = color;
			float dayTime = (float)((double)(this.world.worldTime % 24000ul) / 24000.0);
			float fogAlpha = this.colorSpectrums.GetFogColor(dayTime).a;
			// Mathf.Lerp clamps t to 0..1: fog alpha 0 gives density 0.0001 with fog from 50 to
			// 200, and alpha 1 gives 0.005 with fog from 0 to 50.
			RenderSettings.fogDensity = Mathf.Lerp(0.0001f, 0.005f, fogAlpha);
			RenderSettings.fogStartDistance = Mathf.Lerp(50f, 0f, fogAlpha);
			RenderSettings.fogEndDistance = Mathf.Lerp(200f, 50f, fogAlpha);
			this.UpdateSunAndMoon();
			this.UpdateSkyPositions();
			this.worldGameObject.m_CloudPlane.renderer.material.SetTexture("_MainTex", this.colorSpectrums.GetClouds(0));
			this.worldGameObject.m_CloudPlane.renderer.material.SetTexture("_FadeTex", this.colorSpectrums.GetClouds(1));
			this.worldGameObject.m_CloudPlane.renderer.material.SetFloat("_FadeTexIntensity", this.colorSpectrums.GetCloudsFadeIntensity());
		}
		Vector3 position = entityPlayer.transform.position;
		this.worldGameObject.m_SkyPlane.transform.position = new Vector3(position.x, 310f, position.z);
		this.worldGameObject.m_GroundPlane.transform.position = new Vector3(position.x, 0f, position.z);
	}

	private Color CalcFogColor(float _partialTicks, bool _bUseLookDirection) {
		if (this.world.GetLocalPlayer() == null || this.world.GetLocalPlayer().entityId == Entity.InvalidEntityId) {
			return Color.white;
		}
		float angle = GetSmoothedDayTime(this.world.worldTime, _partialTicks) * 3.1415927f * 2f;
		// The sine of the eased phase picks one of two fixed horizontal sun directions; the camera
		// look dotted with it, floored at zero, measures how much the view faces the sun.
		Vector3 sunDirection = (Mathf.Sin(angle) <= 0f) ? new Vector3(-1f, 0f, 0.5f) : new Vector3(1f, 0f, -0.5f);
		float lookFactor = _bUseLookDirection ? Vector3.Dot(this.world.GetLocalPlayer().GetCameraLook(_partialTicks), sunDirection) : 1f;
		if (lookFactor < 0f) {
			lookFactor = 0f;
		}
		float dayTime = (float)((double)(this.world.worldTime % 24000ul) / 24000.0);
		Color fogColor = this.colorSpectrums.GetFogColor(dayTime);
		if (lookFactor > 0f) {
			Color sunlightColor = this.colorSpectrums.GetSunlightColor(dayTime);
			float brightness = Mathf.Min(this.world.GetSkyBrightness(_partialTicks) * 1.3f, 1f);
			// Looking half toward the sun (0.5), with sky brightness 0.5 raised by 1.3 to 0.65 and
			// sun alpha 1, gives a blend of 0.325, mixing 32.5 percent sunlight color into the
			// fog.
			float blend = lookFactor * brightness * this.colorSpectrums.GetSunColor(dayTime).a;
			fogColor = fogColor * (1f - blend) + sunlightColor * blend;
		}
		return fogColor;
	}

	public Color GetSunlightColor() {
		// At night this returns GameConstants.HighlightColor; UpdateSunAndMoon uses the alpha as
		// the sun light's intensity.
		Color color = GameConstants.HighlightColor;
		if (this.world.IsDaytime()) {
			color = this.colorSpectrums.GetSunlightColor((float)((double)(this.world.worldTime % 24000ul) / 24000.0));
		}
		return color;
	}

	private void UpdateSunAndMoon() {
		float angle = -1f * GetSmoothedDayTime(this.world.worldTime, this.world.worldTicks.FractionalTicks) * 360f;
		// The phase lies in 0..1, so the angle starts in -360..0 and is moved into 0..360.
		if (angle < 0f) {
			angle += 360f;
		}
		if (angle > 360f) {
			angle -= 360f;
		}
		this.worldGameObject.m_SunAndMoonPlane.transform.eulerAngles = new Vector3(0f, 22.5f, angle);
		if (Mathf.Abs(this.worldGameObject.m_SunAndMoonLight.transform.eulerAngles.z - angle) > 0.5) {
			this.worldGameObject.m_SunAndMoonLight.transform.eulerAngles = new Vector3(0f, 22.5f, angle);
		}
		Color color = this.GetSunlightColor();
		GameObject sunObject = this.worldGameObject.m_LightSun.gameObject;
		sunObject.light.intensity = color.a;
		sunObject.light.color = new Color(color.r, color.g, color.b, 1f);
		sunObject.SetActive(this.world.IsDaytime());
		GameObject moonObject = this.worldGameObject.m_LightMoon.gameObject;
		moonObject.light.color = new Color(color.r, color.g, color.b, 1f);
		moonObject.SetActive(!this.world.IsDaytime());
		// The shader alpha grows as sky light falls: skyLight 12 gives 1 - 12/16 = 0.25, and
		// skyLight 0 gives 1.
		color.a = 1f - (float)this.world.skyLight / 16f;
		Shader.SetGlobalColor("_SunMoonlight", color);
		if (this.world.IsDaytime()) {
			Shader.SetGlobalVector("_SunMoonlightPosition", sunObject.transform.position);
			Shader.SetGlobalFloat("_SunMoonlightScale", 1f);
			return;
		}
		Shader.SetGlobalVector("_SunMoonlightPosition", moonObject.transform.position);
		Shader.SetGlobalFloat("_SunMoonlightScale", 0.85f);
	}

	private void UpdateSkyPositions() {
		if (this.world.GetLocalPlayer() == null) {
			return;
		}
		Vector3 position = this.world.GetLocalPlayer().position;
		// Each sky object moves to the player's x and z but keeps its own height; the horizon is
		// placed at height 0.
		position.y = (this.worldGameObject.m_SunAndMoonPlane.transform.position).y;
		this.worldGameObject.m_SunAndMoonPlane.transform.position = position;
		this.worldGameObject.m_SunAndMoonLight.transform.position = position;
		position.y = (this.worldGameObject.m_CloudPlane.transform.position).y;
		this.worldGameObject.m_CloudPlane.transform.position = position;
		position.y = 0f;
		this.worldGameObject.m_Horizon.transform.position = position;
	}

	public void UpdateSkyColors() {
		if (this.world.GetLocalPlayer() == null) {
			return;
		}
		// Stores skyLight on the world, where UpdateSunAndMoon reads it for the shader alpha.
		this.world.skyLight = this.world.GetSkyLight(this.world.worldTicks.FractionalTicks);
		float dayTime = (float)((double)(this.world.worldTime % 24000ul) / 24000.0);
		float brightness = this.world.GetSkyBrightness(1f);
		Color skyColor = this.colorSpectrums.GetSkyColor(dayTime);
		this.worldGameObject.m_SkyPlane.renderer.material.SetColor("_MainColor", skyColor);
		this.worldGameObject.m_Horizon.renderer.material.SetColor("_ColorTop", skyColor);
		this.worldGameObject.m_Horizon.renderer.material.SetColor("_ColorBottom", new Color(brightness, brightness, brightness));
		ulong shiftedTime = (this.world.worldTime + 8000ul) % 24000ul;
		// With t = worldTime mod 24000, the shifted time lies strictly between 3000 and 16000 when
		// t is below 8000 or above 19000. In that case sunset takes the sunlight color and sundown
		// takes grey; otherwise the two swap. For example, worldTime 2000 shifts to 10000 and
		// takes the first branch.
		if (shiftedTime > 3000ul && shiftedTime < 16000ul) {
			this.worldGameObject.m_Horizon.renderer.material.SetColor("_ColorSunset", this.colorSpectrums.GetSunlightColor(dayTime));
			this.worldGameObject.m_Horizon.renderer.material.SetColor("_ColorSundown", new Color(brightness, brightness, brightness));
		} else {
			this.worldGameObject.m_Horizon.renderer.material.SetColor("_ColorSunset", new Color(brightness, brightness, brightness));
			this.worldGameObject.m_Horizon.renderer.material.SetColor("_ColorSundown", this.colorSpectrums.GetSunlightColor(dayTime));
		}
		Color color = this.world.GetCloudColor(this.world.worldTicks.FractionalTicks);
		if (GamePrefs.GetBool(EnumGamePrefs.OptionsImageEffects)) {
			color *= 0.85f;
		}
		this.worldGameObject.m_CloudPlane.renderer.material.SetColor("_MainColor", color);
		Color color2 = this.world.GetLevelBorderColor(this.world.worldTicks.FractionalTicks);
		this.worldGameObject.m_LevelBorderBox.renderer.material.color = color2;
		Color sunColor = this.colorSpectrums.GetSunColor((float)(this.world.worldTime % 24000ul) / 24000f);
		this.worldGameObject.m_PlaneSun.gameObject.renderer.material.SetColor("_MainColor", sunColor);
		Color color3 = this.world.GetWaterColor(this.world.worldTicks.FractionalTicks);
		// These are the water planes that WorldGameObject.CreateWaterPlane adds; the ground planes
		// beneath them are not recolored.
		foreach (Transform current in this.worldGameObject.m_WaterPlanes) {
			current.gameObject.renderer.material.color = color3;
		}
	}

	public static float GetSmoothedDayTime(ulong _worldTime, float _t) {
		int num = (int)(_worldTime % 24000ul);
		// Moves the phase back a quarter day, so worldTime 6000 maps to 0, then wraps it into
		// 0..1.
		float value = ((float)num + _t) / 24000f - 0.25f;
		if (value < 0f) {
			value += 1f;
		}
		if (value > 1f) {
			value -= 1f;
		}
		float linearValue = value;
		// Applies cosine easing but moves only a third of the way from linear to eased: worldTime
		// 12000 gives a linear 0.25 and an eased 0.146, so the result is 0.25 - 0.104/3 = 0.215.
		value = 1f - (float)((Math.Cos((double)value * 3.141592653589793) + 1.0) / 2.0);
		value = linearValue + (value - linearValue) / 3f;
		return value;
	}
}
