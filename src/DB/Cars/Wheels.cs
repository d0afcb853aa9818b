/*
 * Keeps a static catalogue of wheels split into partitions, plus an ordered list of tiers that
 * open as the wheel collection count grows. Load must run first because it calls PrepareData,
 * which builds both tables. Init then finds the current tier and subscribes to collection changes,
 * and each change that reaches the current tier queues a reward and moves to the next tier. The
 * opened flags are persisted as one bitmask per partition through Load and Save.
 */
using System.Collections.Generic;
using System.Text;
using DB.Progress.Collections;
using LanteTra.Common;
using LanteTra.Develop;

namespace DB.Cars
{
    public class Wheels
    {
        /// <summary>
        /// Indexed by the partition value cast to uint. Slots with no partition stay null, and
        /// every reader skips them.
        /// </summary>
        private static List<WheelDescription>[] wheelsData;
        /// <summary>
        /// Must be ordered by rising collectionCount, because Init and CollectionItemsChanged walk
        /// it by index.
        /// </summary>
        private static WheelsOpeningData[] openingSequence;

        /// <summary>
        /// Index into openingSequence of the first tier not yet reached. It equals
        /// openingSequence.Length once all tiers are reached.
        /// </summary>
        private static int    openedPartitionIndex;
        private static int    partitionLockState;
        private static int    radiusLockState;
        private static System.Action<Events.Collection_ItemsContChange> itemsChangeHandler;
        
        private static void PrepareData()
        {
            // Ten slots are allocated but only three are filled, so Save writes a mask of 0 for
            // each empty slot.
            wheelsData = new List<WheelDescription>[10];
            var l = new List<WheelDescription>(10);
            var p = WheelsPartition.standart;
            wheelsData[(uint)p] = l;
            // The position in each list is the bit number used by Load and Save, so reordering or
            // inserting entries changes which saved wheels load as opened.
            l.Add(new WheelDescription(5,  p));
            l.Add(new WheelDescription(7,  p));
            l.Add(new WheelDescription(6,  p));
            l.Add(new WheelDescription(13, p));
            l.Add(new WheelDescription(4,  p));
            l.Add(new WheelDescription(8,  p));
            l.Add(new WheelDescription(23, p));
            l.Add(new WheelDescription(24, p));
            l.Add(new WheelDescription(25, p));
            l.Add(new WheelDescription(26, p));
            l.Add(new WheelDescription(27, p));
            l.Add(new WheelDescription(28, p));
            l.Add(new WheelDescription(29, p));
            l.Add(new WheelDescription(30, p));
            l.Add(new WheelDescription(31, p));
            l.Add(new WheelDescription(32, p));
            l.Add(new WheelDescription(33, p));
            l.Add(new WheelDescription(34, p));
            l.Add(new WheelDescription(35, p));
            l.Add(new WheelDescription(36, p));
            l = new List<WheelDescription>(10);
            p = WheelsPartition.sport;
            wheelsData[(uint)p] = l;
            l.Add(new WheelDescription(1,  p));
            l.Add(new WheelDescription(3,  p));
            l.Add(new WheelDescription(9,  p));
            l.Add(new WheelDescription(11, p));
            l.Add(new WheelDescription(15, p));
            l.Add(new WheelDescription(19, p));
            l.Add(new WheelDescription(17, p));
            l.Add(new WheelDescription(18, p));
            l.Add(new WheelDescription(20, p));
            l.Add(new WheelDescription(21, p));
            l.Add(new WheelDescription(22, p));
            
            l = new List<WheelDescription>(10);
            p = WheelsPartition.rays;
            wheelsData[(uint)p] = l;
            l.Add(new WheelDescription(2,  p));
            l.Add(new WheelDescription(10, p));
            l.Add(new WheelDescription(12, p));
            l.Add(new WheelDescription(14, p));
            l.Add(new WheelDescription(16, p));

            openingSequence = new[] {
                new WheelsOpeningData(WheelsPartition.standart, 5,  7000,  70),
                new WheelsOpeningData(WheelsPartition.sport,    40, 40000, 140),
                new WheelsOpeningData(WheelsPartition.rays,     80, 80000, 200),
            };
        }

        public static WheelCost GetPartitionData( WheelsPartition partition )
        {
            // These placeholder values are returned unchanged when the partition has no entry in
            // openingSequence, so such a partition reads as closed.
            WheelCost costData = new WheelCost();
            
            costData.openned        = false;
            costData.goldCost       = 9999;
            costData.silverCost     = 9999999;
            costData.openningCount  = 65535;

            foreach ( var openData in openingSequence )
            {
                if ( openData.partition != partition ) continue;
                costData.openningCount  = openData.collectionCount;
                costData.openned        = openData.collectionCount <= Progress.Collections.Storage.GetItems( CollectionItemID.wheels ).count;
                costData.goldCost       = openData.gold;
                costData.silverCost     = openData.silver;
                
                // A gold account opens every listed partition, whatever its collection count.
                costData.openned |= Progress.PlayerState.accauntType == Progress.AccauntType.gold;
                
                return costData;
            }

            return costData;
        }
        
        public static void Init()
        {
            // openingSequence is null until Load has run PrepareData, so calling Init first
            // throws.
            Events.Manager.onCollection_ItemCountChange += CollectionItemsChanged;
            int itemCount = Progress.Collections.Storage.GetItems( CollectionItemID.wheels ).count;
            // Finds the first tier not yet reached; if all are reached, openedPartitionIndex is
            // set past the end.
            openedPartitionIndex = openingSequence.Length;
            for ( int i = 0; i < openingSequence.Length; i++ )
            {
                if ( openingSequence[ i ].collectionCount <= itemCount )
                    continue;
                
                openedPartitionIndex = i;
                break;
            }
        }

        private static void CollectionItemsChanged(Events.Collection_ItemsContChange evnt)
        {
            if ( evnt.item == CollectionItemID.wheels )
            {
                // Nothing is left to open once every tier is passed.
                if ( openedPartitionIndex >= openingSequence.Length ) return;
                var sequence = openingSequence[ openedPartitionIndex ];

                // Only the current tier is checked, so a single event moves openedPartitionIndex
                // forward by at most one tier.
                if ( sequence.collectionCount > evnt.count ) return;
                
                Activty.RewardAction.EnqueueRewards( new GUI.Rewards.WheelsOpened( sequence.partition ) );
                openedPartitionIndex++;
            }
        }

	    /// <summary>
	    /// Returns where the current count and the count plus delta fall within the current tier,
	    /// as fractions from 0 to 1.
	    /// </summary>
	    public static Range GetProgressDelta( int delta )
	    {
		    int itemCount = Progress.Collections.Storage.GetItems( CollectionItemID.wheels ).count;

		    if ( openedPartitionIndex >= openingSequence.Length ) 
			    return new Range( 0f, 0f );

		    // The previous tier's requirement is the start of the segment, or 0 for the first
		    // tier.
		    int prevSegmentMax = openedPartitionIndex == 0 ? 0 : openingSequence[ openedPartitionIndex - 1 ].collectionCount;
		    float min = itemCount - prevSegmentMax;
		    float max = delta + itemCount - prevSegmentMax;
		    float segmentLength = openingSequence[ openedPartitionIndex ].collectionCount - prevSegmentMax;
		    
		    // For example, if the previous tier needs 5, the current tier needs 40, 12 items are
		    // held and delta is 3, the result is 7/35 = 0.2 to 10/35 ≈ 0.286.
		    return new Range( min / segmentLength, max / segmentLength );
	    }
	    
        public static Range GetCollectionCount( int delta )
        {
            // The first value is the count after adding delta, and the second is the target of the
            // current tier.
            int itemCount = Progress.Collections.Storage.GetItems( CollectionItemID.wheels ).count;
            // Once every tier is reached, the last tier's count is used as the target.
            return new Range( delta + itemCount, openingSequence[ System.Math.Min( openedPartitionIndex, openingSequence.Length - 1 ) ].collectionCount );
        }
        
        public static void Load( Dictionary<string, object> data )
        {
            // The tables are rebuilt with every wheel closed, so only the bits in the data open
            // wheels.
            PrepareData();

            var pd = data.GetArray( "bougth", 10 );
            
            for ( int i = 0; i < pd.Count; i++ )
            {
                // Each entry is a bitmask in which bit j marks wheels[j] of partition i as opened.
                ulong  furness = ulong.Parse( pd[ i ].ToString() );
                var wheels = wheelsData[ i ];

                if ( wheels == null ) continue;
                for ( int j = 0; j < wheels.Count; j++ )
                {
                    // A set bit opens the wheel, while a clear bit leaves it closed.
                    bool opened = ( ( furness >> j ) & 0x1 ) != 0;
                    if ( !opened ) continue;
                    WheelDescription wDesc = wheels[ j ];
                    wDesc.opened = true;
                    // The changed copy is written back into the list so that the list holds the
                    // new flag.
                    wheels[ j ]  = wDesc;
                }
            }

            // Both values are stored as they come and written back unchanged by Save.
            radiusLockState = data.GetInt( "radius", 0 );
            partitionLockState = data.GetInt( "parts", 0 );
        }

        /// <summary>
        /// Writes a JSON object with the same keys that Load reads.
        /// </summary>
        public static void Save( StringBuilder stream )
        {
            stream.Append( '{' );
            {
                stream.Append( "\"bougth\":[" );
                for ( int i = 0; i < wheelsData.Length; i++ )
                {
                    var wheels    = wheelsData[ i ];

                    ulong        partition = 0;
                    if ( wheels != null )
                    {
                        for ( int j = 0; j < wheels.Count; j++ )
                        {
                            if ( wheels[ j ].opened )
                                partition |= ( (ulong) 1 ) << j;
                        }
                    }

                    // A comma goes before every element except the first, so the array stays valid
                    // JSON.
                    if ( i != 0 )
                        stream.Append( ',' );
                    stream.Append( partition );
                }
                stream.Append( ']' );
                stream.Append(",\"radius\":").Append(radiusLockState);
                stream.Append(",\"parts\":").Append(partitionLockState);
            }
            stream.Append( '}' );
        }

        /// <summary>
        /// Searches every partition in order, returns the first wheel with a matching id, and
        /// throws if there is none.
        /// </summary>
        public static WheelDescription GetByID( int id )
        {
            foreach ( var wheels in wheelsData )
            {
                if ( wheels == null ) continue;
                foreach ( var wheel in wheels )
                {
                    if ( wheel.id == id )
                        return wheel;
                }
            }
            throw new System.Exception( "Unknown wheel " + id );
        }
        
        /// <summary>
        /// Opens only the first wheel with a matching id, then returns. It throws if the id is in
        /// no partition.
        /// </summary>
        public static void UnlockWheel( int id )
        {
            foreach ( var wheels in wheelsData )
            {
                if ( wheels == null ) continue;
                for ( int i = 0; i < wheels.Count; i++ )
                {
                    var wheel = wheels[ i ];
                    if ( wheel.id != id ) continue;
                    wheel.opened = true;
                    wheels[ i ]  = wheel;
                    return;
                }
            }

            throw new System.Exception( "Unknown wheel to unlock " + id );
        }

        /// <summary>
        /// Opens every wheel of the partition (a reward); Save then keeps them open.
        /// </summary>
        public static void UnlockPartition( WheelsPartition partition )
        {
            var wheels = wheelsData[ (uint) partition ];
            // A partition with no list is ignored without an error.
            if ( wheels == null ) return;
            for ( int i = 0; i < wheels.Count; i++ )
            {
                var wheel = wheels[ i ];
                wheel.opened = true;
                wheels[ i ] = wheel;
            }
        }
        
        public static List<WheelDescription> GetWheelsByPartition( WheelsPartition partition )
        {
            var collection = wheelsData[ (uint) partition ];
            // A missing partition is reported as a warning, and null is returned.
            if ( collection == null )
                DevTools.Report( "Empty wheel partition " + partition, string.Empty, ReportLevel.warning );
            else if ( Progress.PlayerState.accauntType == Progress.AccauntType.gold )
            {
                for ( int i = 0; i < collection.Count; i++ )
                {
                    var item = collection[ i ];
                    item.opened = true;
                    collection[ i ] = item;
                }
            }
            // The caller gets the live list, so any change made to it also changes the catalogue.
            return collection;
        }
    }
}
