/*
 * Holds five lists of rooms that OutputSettingsWriter turns into output request lines: four lists
 * written with the suffixes env, com, acl and htg, and one for surface temperatures. The
 * constructor stores the lists it is given as they are, and the properties read and replace them.
 */
using System.Collections.Generic;
using THERB.Room;

namespace THERB.FileWriter
{
    public class OutputSettings
    {
        private List<Room.Room> env;
        private List<Room.Room> com;
        private List<Room.Room> acl;
        private List<Room.Room> htg;

        private List<Room.Room> surface;


        public List<Room.Room> Env { get => env; set => env = value; }
        public List<Room.Room> Com { get => com; set => com = value; }
        public List<Room.Room> Acl { get => acl; set => acl = value; }
        public List<Room.Room> Htg { get => htg; set => htg = value; }
        public List<Room.Room> Surface { get => surface; set => surface = value; }

        public OutputSettings(List<Room.Room> env, List<Room.Room> com, List<Room.Room> acl, List<Room.Room> htg, List<Room.Room> surface)
        {
            this.env = env;
            this.com = com;
            this.acl = acl;
            this.htg = htg;
            this.surface = surface;
        }
    }
}
