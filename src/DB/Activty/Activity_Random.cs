/*
 * Activity that adds a ladder offset to the base fields. The constructor sets the offset, ToJSON
 * writes it after the base pairs, and ParceJSON reads it back after the base fields, defaulting to
 * 0 when the key is absent.
 */
using System.Text;
using DB;
using System.Collections.Generic;
using LanteTra.Common;

namespace DB.Activty
{
    public class Activity_Random : Activity
    {
	    //Событие случайной генерации
        int _ladderOffset;
        
        public Activity_Random(int ladderOffset)
        {
            _ladderOffset = ladderOffset;
        }    

        public int ladderOffset {get {return _ladderOffset;}}

        public override void ToJSON(StringBuilder stream)
        {
            base.ToJSON(stream);
            stream.Append(",\"ladderOffset\":").Append(_ladderOffset);  
        }

        public override void ParceJSON( Dictionary<string, object> root)
        {
            base.ParceJSON( root);
            
            _ladderOffset = root.GetInt("ladderOffset",0);
	
        }
    }
}
