/*
 * Draws a map texture into a screen rectangle and marks every player in the world, plus each
 * player's spawn points, on top of it. World positions are scaled and offset from the rectangle's
 * centre, with world z negated so that points further along z appear higher on screen. Drawing
 * only happens during repaint events, and markers are skipped when no player entity is given.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MinimapOverview
{
	public MinimapOverview (Texture2D _mapTexture, float _scale)
	{
		this.mapTexture = _mapTexture;
		this.scale = _scale;
	}

	public void OnGUI (Rect _rect, Entity2 _playerEntity)
	{
		// Painting only on Repaint keeps the texture and markers from being issued again for
		// layout and input events in the same frame.
		if (!Event.current.type.Equals (EventType.Repaint)) {
			return;
		}
		if (this.mapTexture) {
			Graphics.DrawTexture (_rect, this.mapTexture);
		}
		if ((UnityEngine.Object)_playerEntity == (UnityEngine.Object)null) {
			return;
		}
		foreach (KeyValuePair<int, EntityPlayer> keyValuePair in _playerEntity.world.Players) {
			EntityPlayer value = keyValuePair.Value;
			Color color = Color.grey;
			if ((UnityEngine.Object)_playerEntity == (UnityEngine.Object)value) {
				color = Color.yellow;
			}
			// Marker offset from the rect centre, e.g. x = 10 with scale 0.5 in a rect at x 0 and
			// width 200 gives a screen x of 100 + 5 = 105.
			float d = value.position.x * this.scale;
			float d2 = -value.position.z * this.scale;
			Minimap.DrawItem ((int)(_rect.x + _rect.width / 2f + d), (int)(_rect.y + _rect.height / 2f + d2), value.transform, 2, MinimapItemTyp.Player, null, null, null, color, false, Color.yellow);
			// Spawn points reuse the owning player's colour, so the local player's spawns are
			// yellow as well.
			for (int i = 0; i < value.SpawnPoints.Count; i++) {
				d = value.SpawnPoints [i].x * this.scale;
				d2 = -value.SpawnPoints [i].z * this.scale;
				Minimap.DrawItem ((int)(_rect.x + _rect.width / 2f + d), (int)(_rect.y + _rect.height / 2f + d2), value.transform, 2, MinimapItemTyp.SpawnPoint, null, null, null, color, false, Color.yellow);
			}
		}
	}

	private Texture2D mapTexture;

	private float scale;
}
