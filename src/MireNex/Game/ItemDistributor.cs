/*
 * Gives the player and the AI random items from weighted pools and animates each one into a free
 * slot, then answers queries about what each side holds. DistributeItem picks an empty, unreserved
 * slot, reserves it and shows an optional placeholder. After a delay, ProcessItemSpawning chooses
 * the prefab, moves it through an optional midpoint and parents it to the slot when the tween
 * completes. HasItem, GetItem, ConsumeItem, GetItems and ClearAllItems look only at slot children,
 * so they see only items that have landed. A per-side list keeps landing order for
 * DestroyLastItem, and in every public method true means the player and false the AI.
 */
using System.Collections.Generic;
using System.Linq;
using MireNex.Interaction;
using UnityEngine;
using DG.Tweening;

using MireNex.Items;

namespace MireNex.Game
{
    public class ItemDistributor : MonoBehaviour
    {
        /// <summary>
        /// Weights are relative, not percentages: entries of 10 and 30 give 25% and 75%.
        /// </summary>
        [System.Serializable]
        public struct ItemSpawnData
        {
            public GameObject itemPrefab;
            [Range(0f, 100f)] public float spawnWeight;
        }

        [Header("Item Pool Settings")]
        [Tooltip("List of items and their spawn weights for the Player.")]
        [SerializeField] private List<ItemSpawnData> playerItemPool;
        
        [Tooltip("List of items and their spawn weights for the AI.")]
        [SerializeField] private List<ItemSpawnData> aiItemPool;
        
        [Header("Animation Settings")]
        [Tooltip("Visual model to show at the start point before the real item appears.")]
        [SerializeField] private GameObject spawnVisualPrefab;

        [Tooltip("Point where the item is initially instantiated.")]
        [SerializeField] private Transform startSpawnPoint;
        [Tooltip("Intermediary point where the item moves before going to the slot.")]
        [SerializeField] private Transform midSpawnPoint;

        [Header("Animation Settings (AI)")]
        [Tooltip("Point where the AI's item is initially instantiated.")]
        [SerializeField] private Transform aiStartSpawnPoint;
        [Tooltip("Intermediary point for the AI's item.")]
        [SerializeField] private Transform aiMidSpawnPoint;

        [Tooltip("Delay before the real item is instantiated.")]
        [SerializeField] private float initialSpawnDelay = 0.5f;
        [Tooltip("Time the item stays at the mid point before moving to the slot.")]
        [SerializeField] private float spawnWaitTime = 1.0f;
        [Tooltip("Duration of each movement segment.")]
        [SerializeField] private float moveDuration = 0.5f;

        [Header("Slot Settings (Player)")]
        [Tooltip("The 4 defined positions where items can be placed for the Player.")]
        [SerializeField] private Transform[] slotPositions = new Transform[4];

        [Header("Slot Settings (AI)")]
        [Tooltip("The 4 defined positions where items can be placed for the AI.")]
        [SerializeField] private Transform[] aiSlotPositions = new Transform[4];

        // Internal tracking to prevent multiple items from going to the same empty slot at once.
        private HashSet<int> _reservedPlayerSlots = new HashSet<int>();
        /// <summary>
        /// An index stays reserved from selection until the tween completes. The item is not
        /// parented until then, so the slot still has no children in between; without this, two
        /// requests in one round could target the same slot.
        /// </summary>
        private HashSet<int> _reservedAISlots = new HashSet<int>();

        // Ordered lists for "Destroy" item (always destroys the last obtained)
        private List<BaseItem> _playerItemsOrder = new List<BaseItem>();
        /// <summary>
        /// Filled only when a landed item has a BaseItem. Entries for items destroyed elsewhere
        /// become Unity-null and are pruned in DestroyLastItem.
        /// </summary>
        private List<BaseItem> _aiItemsOrder = new List<BaseItem>();

        /// <summary>
        /// Distributes a random item from the pool for a specific participant.
        /// Weighted random selection based on the pool's spawn weights.
        /// </summary>
        public void DistributeItem(bool isPlayer)
        {
            // Returns early with a warning when this side has no pool or no slots, and nothing is
            // reserved in that case.
            var activePool = isPlayer ? playerItemPool : aiItemPool;
            if (activePool == null || activePool.Count == 0) 
            {
                Debug.LogWarning($"ItemDistributor: {(isPlayer ? "Player" : "AI")} item pool is empty!");
                return;
            }

            var activeSlots = isPlayer ? slotPositions : aiSlotPositions;
            var activeStart = isPlayer ? startSpawnPoint : aiStartSpawnPoint;

            if (activeSlots == null || activeSlots.Length == 0)
            {
                Debug.LogWarning($"ItemDistributor: {(isPlayer ? "Player" : "AI")} slots are not defined!");
                return;
            }

            // Find all empty slots that are NOT currently reserved
            List<int> availableIndexes = new List<int>();
            var currentReserved = isPlayer ? _reservedPlayerSlots : _reservedAISlots;

            // For example, with slot 1 occupied and slot 3 reserved, availableIndexes is {0, 2}.
            for (int i = 0; i < activeSlots.Length; i++)
            {
                if (activeSlots[i] != null && activeSlots[i].childCount == 0 && !currentReserved.Contains(i))
                {
                    availableIndexes.Add(i);
                }
            }

            if (availableIndexes.Count > 0)
            {
                // The int overload excludes its upper bound, so the index stays inside the list,
                // and each free slot is equally likely.
                int reservedIndex = availableIndexes[Random.Range(0, availableIndexes.Count)];
                currentReserved.Add(reservedIndex);

                // 1. Spawn visual feedback at start point
                GameObject visual = null;
                if (spawnVisualPrefab != null && activeStart != null)
                {
                    visual = Instantiate(spawnVisualPrefab, activeStart.position, activeStart.rotation);
                }

                // 2. Wait small delay before instantiating the real item and starting animation
                DOVirtual.DelayedCall(initialSpawnDelay, () => 
                {
                    // The slot index, placeholder and pool are captured now, but the prefab is
                    // chosen only when the delay ends, so RoundsSurvived is read at that moment.
                    ProcessItemSpawning(reservedIndex, visual, isPlayer, activePool);
                });
            }
            else
            {
                // When every slot is full or reserved, the request is dropped, not queued.
                Debug.Log($"ItemDistributor: All {(isPlayer ? "Player" : "AI")} slots are full or reserved.");
            }
        }

        /// <summary>
        /// Picks a prefab, instantiates it at the start point and builds the movement tween. The
        /// slot reservation is released either on the failure path here or in the tween's
        /// completion callback.
        /// </summary>
        private void ProcessItemSpawning(int targetSlotIndex, GameObject visual, bool isPlayer, List<ItemSpawnData> activePool)
        {
            // Filter pool based on rounds survived (Pergamino only after 3 rounds)
            List<ItemSpawnData> filteredPool = activePool;
            // Before three won rounds, a copy of the pool drops null prefabs and those carrying
            // PergaminoAnulacion. From then on, or with no GameManager, the pool is used as is.
            if (GameManager.Instance != null && GameManager.Instance.RoundsSurvived < 3)
            {
                filteredPool = activePool.Where(x => x.itemPrefab != null && x.itemPrefab.GetComponent<PergaminoAnulacion>() == null).ToList();
            }

            // Select item from pool
            GameObject itemPrefab = GetRandomItemByWeight(filteredPool);
            // Null means all weights were zero or the chosen entry had no prefab. Releasing the
            // reservation lets the slot be picked again.
            if (itemPrefab == null) 
            {
                if (visual != null) Destroy(visual);
                if (isPlayer) _reservedPlayerSlots.Remove(targetSlotIndex);
                else _reservedAISlots.Remove(targetSlotIndex);
                Debug.LogWarning("ItemDistributor: Could not select an item from the pool.");
                return;
            }

            var activeSlots = isPlayer ? slotPositions : aiSlotPositions;
            var activeStart = isPlayer ? startSpawnPoint : aiStartSpawnPoint;
            var activeMid = isPlayer ? midSpawnPoint : aiMidSpawnPoint;

            Transform selectedSlot = activeSlots[targetSlotIndex];
            Vector3 spawnPos = (activeStart != null) ? activeStart.position : transform.position;
            Quaternion spawnRot = (activeStart != null) ? activeStart.rotation : Quaternion.identity;

            GameObject spawnedItem = Instantiate(itemPrefab, spawnPos, spawnRot);

            // Create movement sequence
            Sequence moveSequence = DOTween.Sequence();

            // 1. If there's a mid point: start -> mid -> wait -> slot
            if (activeMid != null)
            {
                moveSequence.Append(spawnedItem.transform.DOMove(activeMid.position, moveDuration).SetEase(Ease.OutQuad));
                moveSequence.Join(spawnedItem.transform.DORotate(activeMid.eulerAngles, moveDuration).SetEase(Ease.OutQuad));
                
                // Wait at mid point
                moveSequence.AppendInterval(spawnWaitTime);
            }

            // Move to target slot
            moveSequence.Append(spawnedItem.transform.DOMove(selectedSlot.position, moveDuration).SetEase(Ease.InOutQuad));
            // Join makes each rotation run alongside its move instead of after it.
            moveSequence.Join(spawnedItem.transform.DORotate(selectedSlot.eulerAngles, moveDuration).SetEase(Ease.InOutQuad));

            // The reservation is released in the same step that parents the item, so the slot goes
            // straight from reserved to occupied and never looks free in between.
            moveSequence.OnComplete(() => 
            {
                if (visual != null) Destroy(visual);
                if (isPlayer) _reservedPlayerSlots.Remove(targetSlotIndex);
                else _reservedAISlots.Remove(targetSlotIndex);
                
                if (spawnedItem != null)
                {
                    // Parenting is what makes the item visible to the slot-child lookups below.
                    spawnedItem.transform.SetParent(selectedSlot);

                    BaseItem newItem = spawnedItem.GetComponent<BaseItem>();
                    if (newItem != null)
                    {
                        if (isPlayer) _playerItemsOrder.Add(newItem);
                        else _aiItemsOrder.Add(newItem);
                    }
                    Debug.Log($"ItemDistributor: {itemPrefab.name} reached {(isPlayer ? "Player" : "AI")} slot {targetSlotIndex}.");
                }
            });

            moveSequence.Play();
            Debug.Log($"ItemDistributor: Started animation for {itemPrefab.name} ({(isPlayer ? "Player" : "AI")}).");
        }

        /// <summary>
        /// Checks if the specified participant has an item of a certain type in any of their slots.
        /// </summary>
        public bool HasItem<T>(bool isPlayer) where T : Component
        {
            // GetComponentInChildren also matches a T on the slot itself and, by default, skips
            // inactive children.
            var activeSlots = isPlayer ? slotPositions : aiSlotPositions;
            foreach (Transform slot in activeSlots)
            {
                if (slot != null && slot.GetComponentInChildren<T>() != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets a reference to the item of type T currently in the specified participant's slots.
        /// </summary>
        public T GetItem<T>(bool isPlayer) where T : Component
        {
            // Slots are scanned in array order, so with two matches the item in the lowest slot
            // index is returned.
            var activeSlots = isPlayer ? slotPositions : aiSlotPositions;
            foreach (Transform slot in activeSlots)
            {
                if (slot == null) continue;

                T item = slot.GetComponentInChildren<T>();
                if (item != null)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Consumes (destroys) an item of type T from the specified participant's slots.
        /// </summary>
        public bool ConsumeItem<T>(bool isPlayer) where T : Component
        {
            var activeSlots = isPlayer ? slotPositions : aiSlotPositions;
            foreach (Transform slot in activeSlots)
            {
                if (slot == null) continue;

                T item = slot.GetComponentInChildren<T>();
                if (item != null)
                {
                    // Only the first match is destroyed. Unity removes it at the end of the frame,
                    // so it can still be found until then, and its entry in the order list stays
                    // until DestroyLastItem prunes it.
                    Destroy(item.gameObject);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets a list of all items currently placed in the specified participant's slots.
        /// </summary>
        public List<BaseItem> GetItems(bool isPlayer)
        {
            List<BaseItem> items = new List<BaseItem>();
            var activeSlots = isPlayer ? slotPositions : aiSlotPositions;

            foreach (Transform slot in activeSlots)
            {
                if (slot == null) continue;

                // Takes at most one BaseItem per slot, the first found under it.
                BaseItem item = slot.GetComponentInChildren<BaseItem>();
                if (item != null)
                {
                    items.Add(item);
                }
            }
            return items;
        }

        /// <summary>
        /// Destroys the last item obtained by a specific participant.
        /// </summary>
        public void DestroyLastItem(bool targetIsPlayer)
        {
            // Pruning Unity-null entries first makes the last entry the newest item still alive.
            // For example, [A, B, C] with C consumed becomes [A, B], and B is destroyed.
            List<BaseItem> itemsOrder = targetIsPlayer ? _playerItemsOrder : _aiItemsOrder;
            
            // Limpiar nulos
            itemsOrder.RemoveAll(item => item == null);

            if (itemsOrder.Count > 0)
            {
                BaseItem lastItem = itemsOrder[itemsOrder.Count - 1];
                itemsOrder.RemoveAt(itemsOrder.Count - 1);

                if (lastItem != null)
                {
                    Debug.Log($"ItemDistributor: Destroying last item obtained by {(targetIsPlayer ? "Player" : "AI")}: {lastItem.name}");
                    Destroy(lastItem.gameObject);
                    return;
                }
            }
            else
            {
                Debug.Log($"ItemDistributor: {(targetIsPlayer ? "Player" : "AI")} has no items to destroy.");
            }
        }

        /// <summary>
        /// Clears all items for a specific participant.
        /// </summary>
        public void ClearAllItems(bool isPlayer)
        {
            var targetSlots = isPlayer ? slotPositions : aiSlotPositions;
            var targetOrder = isPlayer ? _playerItemsOrder : _aiItemsOrder;

            // Destroy is deferred to the end of the frame, so the children stay in the hierarchy
            // while this loop runs. Items still moving toward a slot are not children yet, so they
            // survive and land afterwards.
            foreach (Transform slot in targetSlots)
            {
                if (slot == null) continue;

                foreach (Transform child in slot)
                {
                    Destroy(child.gameObject);
                }
            }
            // With the list cleared, DestroyLastItem finds nothing for this side.
            targetOrder.Clear();
            
            Debug.Log($"ItemDistributor: All items cleared for {(isPlayer ? "Player" : "AI")}.");
        }

        /// <summary>
        /// Cumulative-weight pick. With weights 20, 30 and 50 the total is 100; a roll of 35 passes
        /// 20, stops at 50 and returns the second entry. The float Random.Range includes its upper
        /// bound, and the &lt;= test lets a roll equal to the total land on the last
        /// positive-weight entry.
        /// </summary>
        private GameObject GetRandomItemByWeight(List<ItemSpawnData> pool)
        {
            float totalWeight = 0;
            foreach (var entry in pool)
            {
                totalWeight += entry.spawnWeight;
            }

            // An empty pool or all-zero weights return null, which ProcessItemSpawning treats as a
            // failed spawn.
            if (totalWeight <= 0) return null;

            float randomValue = Random.Range(0, totalWeight);
            float currentWeight = 0;

            foreach (var entry in pool)
            {
                currentWeight += entry.spawnWeight;
                if (randomValue <= currentWeight)
                {
                    return entry.itemPrefab;
                }
            }

            // Reached only if float rounding leaves the running sum below the roll.
            return null;
        }
    }
}
