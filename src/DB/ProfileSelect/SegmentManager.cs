/*
 * Streams road pieces past the camera in the profile-select scene using a ring of 50 slots. Each
 * Update moves every slot back by the environment's velocity times the frame time. It then keeps
 * appending segments chosen by Segment.GetNext until the spawn point lies at least 100 units
 * ahead. Constructing the manager initializes the segment table and places a first segment at
 * offset 0.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DB.ProfileSelect
{
    public class SegmentManager
    {
        private SegmentData[] segmentsData;
        /// <summary>
        /// Counts every segment ever created. Taken modulo the slot count, it picks slots in turn,
        /// so the oldest slot is reused once 50 have been placed.
        /// </summary>
        private int linearSegmentIndex;
        Segment lastSegment;
        DB.Environments.ProfileSelect selectEnv;

        /// <summary>
        /// Z position where the next segment starts. It grows by each placed segment's length and
        /// shrinks by each frame's move.
        /// </summary>
        double currentOffset;

        public SegmentManager(DB.Environments.ProfileSelect selectEnv)
        {
            this.selectEnv = selectEnv;
            Segment.Init();

            segmentsData = new SegmentData[50];
            for(int i = 0; i < segmentsData.Length; i++)
                segmentsData[i] = new SegmentData();

            lastSegment = Segment.GetInitSegment();
            CreateSegment(lastSegment);
        }
        private class SegmentData
        {
            private GameObject gameObject;
            private Transform transform;
            private double offset;

            public SegmentData() 
            {

            }
            /// <summary>
            /// The object is created in the bundle callback, so the slot stays empty until the
            /// bundle is delivered while Offset keeps moving its position meanwhile.
            /// </summary>
            public void SetSegment(Segment segment, double offset)
            {
                this.offset = offset;
                LanteTra.BundleManager.GetBundle("roadSegments", (bundle) =>
                {
                    gameObject = GameObject.Instantiate(bundle.GetObject<GameObject>("semgent_"+(int)segment.id));
                    transform = gameObject.transform;
                    transform.position = new Vector3(0, 0, (float)this.offset);
                });                
            }

            public void Offset(float move)
            {
                offset -= move;
                if (transform == null)
                    return;

                transform.position = new Vector3(0, 0, (float)offset);

                // An object more than 100 units behind the origin is destroyed. The slot keeps its
                // offset and stays in the ring for later reuse.
                if (offset < -100)
                    Remove();
            }
            public void Remove()
            {
                if (gameObject == null)
                    return;

                GameObject.Destroy(gameObject);
                gameObject = null;
                transform = null;
            }
        }

        private void CreateSegment(Segment segment)
        {
            int index = linearSegmentIndex % segmentsData.Length;
            SegmentData data = segmentsData[index];

            data.SetSegment(segment, currentOffset);

            linearSegmentIndex++;
            currentOffset += segment.length;
        }


        public void Update()
        {
            float move = Time.deltaTime * selectEnv.velocity;

            for(int i = 0; i < segmentsData.Length; i++)
            {
                SegmentData d = segmentsData[i];
                d.Offset(move);
            }

            currentOffset -= move;
            // With a length of 16.508, a spawn point at 95 gets one segment and moves to 111.508,
            // which ends the loop. A large frame move can add several segments in one call.
            while (currentOffset < 100)
            {
                lastSegment = lastSegment.GetNext();
                CreateSegment(lastSegment);
            }
        }


        public void Remove()
        {
            for (int i = 0; i < segmentsData.Length; i++)
                segmentsData[i].Remove();
        }
    }
}
