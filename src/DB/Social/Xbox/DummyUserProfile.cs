/*
 * Implements IUserProfile with constant values: always online, never a friend, a white texture and
 * a fixed name, so only id depends on innerID.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace DB.Social.Xbox
{

	public class DummyUserProfile : IUserProfile
	{
        public int innerID;

        public string id
        {
            get
            {
                // Example: innerID 0 gives "EditorDummy", innerID 7 gives "Dummy_7".
                return innerID == 0 ? "EditorDummy" : "Dummy_" + innerID;
            }
        }

        public Texture2D image
        {
            get
            {
                return Texture2D.whiteTexture;
            }
        }

        public bool isFriend
        {
            get
            {
                return false;
            }
        }

        public UserState state
        {
            get
            {
                return UserState.Online;
            }
        }

        public string userName
        {
            get
            {
                return "Random Name";
            }
        }
    }
}
