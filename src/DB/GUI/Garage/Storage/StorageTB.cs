/*
 * Storage menu that lays out three PartitionSelector tiles (chests, boosters and resources) across
 * its container and staggers their appearance on first activation. While it exists it holds the
 * storage atlas lock and the two icon bundles, and it releases them in Remove.
 */
using LanteTra;
using LanteTra.UI;
using System;
using DB.Environments;
using UnityEngine;

namespace DB.GUI.Garage.Storage
{
    public class StorageTB : Menu
    {
        public static Atlas storageAtlas;
        
        PartitionSelector[] selectors;
        private const int partitionCount = 3;
        bool isActivated;

        public StorageTB(LanteTra.Environment environment) : base(environment)
        {
            // The lock must come before the selectors are built, because their constructors fetch
            // the "storage" atlas.
            Atlas.LockTemporary("texture/gui/atlas/storage/", "storage");
            float deltaRatio;

            // Screens wider than aspect 1.4 place the outer tiles 0.5sh from the centre; narrower
            // screens use 0.435sh.
            if (LanteTra.UI.GUI.aspectRation > 1.4f)
                deltaRatio = 0.50f;
            else
                deltaRatio = 0.435f;

            // Indices 0, 1 and 2 hold chests, boosters and resources, and ShowAttention relies on
            // that order.
            selectors = new PartitionSelector[partitionCount];
            PartitionSelector part;
            part = new PartitionSelector(StoragePartition.chasts, this).AppendTo(container) as PartitionSelector;
            selectors[0] = part;
            part.center = (-deltaRatio).sh();
            part = new PartitionSelector(StoragePartition.boosters, this).AppendTo(container) as PartitionSelector;
            selectors[1] = part;
            part.center = 0f.sh();
            part = new PartitionSelector(StoragePartition.resources, this).AppendTo(container) as PartitionSelector;
            selectors[2] = part;
            part.center = deltaRatio.sh();

            BundleManager.LoadBundle("textures/gui/bmp_icons_big", "icon_big", null, false);
            BundleManager.LoadBundle("textures/gui/bmp_icons_small", "icon_small", null, false);
        }

        public void ShowAttention(bool chest = false,bool booster = false, bool resource = false)
        {
            if(chest)
                selectors[0].ShowAttention();
            if (booster)
                selectors[1].ShowAttention();
            if (resource)
                selectors[2].ShowAttention();
        }

        public override void Activation(Action onComplited)
        {
            base.Activation(onComplited);
            // base.Activation runs on every call, but this guard makes the staggered reveal happen
            // only on the first activation.
            if (isActivated) return;
            isActivated = true;

            ActionSequence act = new ActionSequence(3);
            // Each selector's Apear is queued in a 0.07 step, so the tiles appear one after
            // another in the order chests, boosters, resources.
            for (int i = 0; i < partitionCount; i++)
            {
                int ind = i;
                act.Add(0.07f, selectors[ind].Apear);
            }
        }

        public override void Deactivation(Action onComplited)
        {
            base.Deactivation(onComplited);
        }

        public override void Remove()
        {
            base.Remove();
            Atlas.UnlockTemporary("storage");
            BundleManager.UnloadBundle("icon_big");
            BundleManager.UnloadBundle("icon_small");
        }
    }
}
