/*
 * Draws a full-screen debug overlay: a black backdrop, a CLOSE button, and two scroll lists. The
 * upper list shows each inventory item id with its balance, and the lower list shows each bundle
 * id, both read from GameStoreData. The overlay subscribes to PlayerInventoryUpdatedEvent while
 * alive and destroys its own GameObject when that event arrives or CLOSE is pressed.
 */
using System.Collections.Generic;
using EvtaTix.Store;
using UnityEngine;

public class StoreDebugUI : MonoBehaviour {

	/// <summary>
	/// While true, OnGUI draws only the backdrop and CLOSE button, not the two lists.
	/// </summary>
	private bool waitingForResult;

	private Vector2 scrollPosition = Vector2.zero;

	private Vector2 storeScrollPosition = Vector2.zero;

	private int margin = 40;

	private float buttonHeight = 50;

	/// <summary>
	/// One 1x1 texture is recolored on every DrawQuad call and released in OnDestroy.
	/// </summary>
	private Texture2D texture = new Texture2D(1, 1);

	private void Awake() {
		Events.Instance.AddListener<PlayerInventoryUpdatedEvent>(OnPlayerInventoryUpdated);
	}

	private void OnDestroy() {
		Events.Instance.RemoveListener<PlayerInventoryUpdatedEvent>(OnPlayerInventoryUpdated);
		Destroy(texture);
	}

	private void OnGUI() {
		// DrawQuad reuses one 1x1 texture as the box background to black out the screen behind the
		// overlay.
		DrawQuad(new Rect(0, 0, Screen.width, Screen.height), Color.black);
		// The button's height is 6% of screen width, not height.
		if (GUI.Button(new Rect(Screen.width * 0.9f, 0f, Screen.width * 0.1f, Screen.width * 0.06f), "CLOSE")) {
			// Returning after Destroy stops drawing for the rest of this frame.
			Destroy(gameObject);
			return;
		}

		if (!waitingForResult) {
			RenderUserInventory();
			RenderStoreList();
		}
	}

	private void RenderUserInventory() {

		var itemList = new List<InventoryItem>();
		// Both lists are rebuilt from GameStoreData on every OnGUI pass.
		foreach (var itemId in GameStoreData.Instance.AllItemIds) {
			InventoryItem item = GameStoreData.Instance.GetItem(itemId);
			itemList.Add(item);
		}

		GUI.Label(new Rect(margin, 0, Screen.width, margin), "User Inventory:");

		// The extra row height lets the last item scroll fully into view.
		float viewHeight = buttonHeight * (itemList.Count + 1);

		// With Screen.height 1000 and margin 40, this area starts at y 40 and is 460 tall.
		Rect scrollArea = new Rect(margin, margin, Screen.width - margin, Screen.height / 2f - margin);

		Rect buttonContainer = new Rect(0, 0, scrollArea.width - margin, viewHeight);

		scrollPosition = GUI.BeginScrollView(scrollArea, scrollPosition, buttonContainer);

		// Buttons are one pixel shorter than the row step, which leaves a one-pixel gap between
		// rows.
		Rect position = new Rect(0, 0, buttonContainer.width, buttonHeight - 1);

		foreach (var item in itemList) {
			var itemLabel = item.ItemId + " : " + item.Balance;
			GUI.Button(position, itemLabel);

			position.y += buttonHeight;
		}
		GUI.EndScrollView();
	}

	private void RenderStoreList()
	{

		var storeList = new List<BundleInfo>();
		foreach (var itemId in GameStoreData.Instance.AllBundleIds) {
			var bundleInfo = GameStoreData.Instance.GetBundleInfo(itemId);
			storeList.Add(bundleInfo);
		}

		// The store list takes the lower half of the screen, below the inventory list.
		GUI.Label(new Rect(margin, Screen.height / 2f, Screen.width, margin), "Store:");

		float viewHeight = buttonHeight * (storeList.Count+1);

		// With Screen.height 1000, this area starts at y 540 and is 460 tall.
		Rect scrollArea = new Rect(margin, Screen.height / 2f + margin, Screen.width - margin, Screen.height / 2f - margin);

		Rect buttonContainer = new Rect(0, 0, scrollArea.width - margin, viewHeight);

		storeScrollPosition = GUI.BeginScrollView(scrollArea, storeScrollPosition, buttonContainer);

		Rect position = new Rect(0, 0, buttonContainer.width, buttonHeight - 1);

		foreach (var item in storeList) {
			var itemLabel = item.BundleId;
			GUI.Button(position, itemLabel);

			position.y += buttonHeight;
		}
		GUI.EndScrollView();
	} 


	private void DrawQuad(Rect position, Color color) {
		texture.SetPixel(0, 0, color);
		texture.Apply();
		// The skin's box background is swapped only for this Box call and then restored, so other
		// boxes keep their normal look.
		Texture2D background = GUI.skin.box.normal.background;
		GUI.skin.box.normal.background = texture;
		GUI.Box(position, GUIContent.none);
		GUI.skin.box.normal.background = background;
	}

	/// <summary>
	/// Any inventory update closes the overlay.
	/// </summary>
	private void OnPlayerInventoryUpdated(PlayerInventoryUpdatedEvent inventoryEvent) {
		waitingForResult = false;
		Destroy(gameObject);
	}
}
