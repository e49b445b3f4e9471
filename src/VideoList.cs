/*
 * A List of VideoEvent under its own type name, adding no members to List.
 */
using System.Collections.Generic;

using ScriptPortal.Vegas;


namespace ZalvaRa
{
    class VideoList : List<VideoEvent>
    {
        public VideoList()
        {
        }
    }
}
