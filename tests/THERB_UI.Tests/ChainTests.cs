using Grasshopper.Kernel;
using THERB.Construction;
using THERB.Room;
using Xunit;

namespace THERBUITests
{
    // The main chain, one job a test, each through its component in a stand-in document.
    public class ChainTests
    {
        [Fact]
        public void BuildingSmoke()
        {
            var chain = new Chain(new GhHost()).WithBuilding();
            foreach (var c in chain.Host.Doc.Objects.OfType<GH_Component>())
            {
                Console.WriteLine($"{c.Name}: {GhHost.Messages(c, GH_RuntimeMessageLevel.Error)} {GhHost.Messages(c, GH_RuntimeMessageLevel.Warning)} -> {string.Join(",", GhHost.Out(c, 0))}");
            }
            var building = (Building)GhHost.Item(chain.Building, 0);
            Assert.Equal(2, building.Rooms.Count);
            Console.WriteLine("A inputs: " + string.Join("|", chain.RoomA.Params.Input.Select(p => p.Name)));
            foreach (var r in building.Rooms) foreach (var s in r.GetAllWallsAsList()) Console.WriteLine($"room {r.No} {s.LocalName} {s.SurfaceType} en={s.Enabled} ct={s.ConstructionType?.Name} win={s.Windows.Count}:{s.Windows.FirstOrDefault()?.WindowType?.Name} door={s.InteriorDoors.Count}:{s.InteriorDoors.FirstOrDefault()?.ConstructionType?.Name}");
            Console.WriteLine("shadings: " + string.Join(",", building.Shadings.Select(x => x.No)));
        }
    }
}
