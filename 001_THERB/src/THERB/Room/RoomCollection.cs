namespace THERB.Room
{
    public class Rooms : List<Room>
    {
        public Rooms() { }
        public Rooms(Room room)
        {
            this.Add(room);
        }
        public Rooms(List<Room> rooms)
        {
            foreach (Room room in rooms)
            {
                this.Add(room);
            }
        }

        /// <summary>
        /// The same map is passed to every Room.Clone call, so it spans the whole collection rather
        /// than one room.
        /// </summary>
        public Rooms Clone()
        {
            // Clone all BuildingSurface objects within the room.
            var bsCloneMap = new Dictionary<BuildingSurface, BuildingSurface>();
            Rooms cloned_rooms = new Rooms();
            foreach (Room room in this)
            {
                // A null entry fails the whole clone instead of leaving a gap in the result.
                if (room == null) throw new ArgumentNullException("Room is null");
                Room r = room.Clone(bsCloneMap);
                cloned_rooms.Add(r);
            }
            // Re-associate BuildingSurface objects that point to Rooms to point to cloned Rooms.
            foreach (Room cloned_room in cloned_rooms)
            {
                foreach (BuildingSurface clonedSurface in cloned_room.GetAllWallsAsList())
                {
                    if (clonedSurface.Room1 != null)
                    {
                        // Get the cloned Room and re-register it as the surface's Room1
                        Room clonedRoom1 = cloned_rooms.Find(r => r.Guid == clonedSurface.Room1.Guid);
                        // Rooms are matched by Guid; if the referenced room is not in this
                        // collection, Find returns null and the link is cleared.
                        clonedSurface.Room1 = clonedRoom1;
                    }

                    if (clonedSurface.Room2 != null)
                    {
                        // Get the cloned Room and re-register it as the surface's Room2
                        Room clonedRoom2 = cloned_rooms.Find(r => r.Guid == clonedSurface.Room2.Guid);
                        clonedSurface.Room2 = clonedRoom2;
                    }
                }
            }
            return cloned_rooms;
        }
    }
}
