/// <summary>
/// Fills a loot container from its loot list the first time it is opened, and only if it was empty
/// then, optionally sending each filled slot to clients.
/// </summary>
public class LootManager {
	private GameManager gameManager;

	public LootManager(GameManager _gm) {
		this.gameManager = _gm;
	}

	public void LootContainerOpened(LootContainer2 _tileEntity, bool _bSendToClients) {
		if (this.gameManager.IsEditMode()) {
			return;
		}
		if (_tileEntity.bTouched) {
			return;
		}
		if ((int)_tileEntity.lootListIndex >= LootContainer.lootList.Length || LootContainer.lootList[(int)_tileEntity.lootListIndex] == null) {
			return;
		}
		// Emptiness is read before the container is marked touched, so a container that already
		// holds items keeps them, and later opens return early without refilling.
		bool isEmpty = _tileEntity.IsEmpty();
		_tileEntity.bTouched = true;
		_tileEntity.worldTimeTouched = this.gameManager.World.worldTime;
		if (!isEmpty) {
			return;
		}
		ItemStack[] spawnedItems = LootContainer.lootList[(int)_tileEntity.lootListIndex].Spawn(_tileEntity.items.Length);
		for (int i = 0; i < spawnedItems.Length && i < _tileEntity.items.Length; i++) {
			_tileEntity.items[i] = spawnedItems[i];
			if (_bSendToClients) {
				this.gameManager.LootContainerSlotChangedServer(_tileEntity, i, _tileEntity.items[i], isEmpty);
			}
		}
	}
}
