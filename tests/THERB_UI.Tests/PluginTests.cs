using System.Reflection;
using Grasshopper.Kernel;
using THERB.Utils.Licensing;
using Xunit;

namespace THERBUITests
{
    // The plug-in as Grasshopper loads it, and the licence rules every component rests on.
    public class PluginTests
    {
        [Fact]
        public void EveryComponentLoadsWithParametersUniqueGuidAndIcon()
        {
            Assembly gha = typeof(THERB_UI.THERB_UIInfo).Assembly;
            var info = (GH_AssemblyInfo)Activator.CreateInstance(gha.GetTypes().Single(t => typeof(GH_AssemblyInfo).IsAssignableFrom(t)));
            Assert.Equal("THERB UI", info.Name);
            Assert.Equal(new Guid("a0920d90-e292-4877-925b-5f495dd341d2"), info.Id);

            var components = gha.GetTypes()
                .Where(t => t.IsPublic && !t.IsAbstract && typeof(GH_Component).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => (GH_Component)Activator.CreateInstance(t)).ToList();

            Assert.True(components.Count >= 40, $"{components.Count} components");
            foreach (var component in components)
            {
                Assert.True(component.Params.Input.Count + component.Params.Output.Count > 0, component.Name);
                Assert.True(component.Icon_24x24 == null ? component.Exposure == GH_Exposure.hidden : component.Icon_24x24.Width == 24, component.Name);
            }
            Assert.Equal(components.Count, components.Select(c => c.ComponentGuid).Distinct().Count());
            Assert.Contains(components, c => c.Name == "Construction Set" && c.Category == "THERB" && c.SubCategory == "Construction");
        }

        [Fact]
        public void LicenceIsValidThenWarnsForThirtyDaysThenExpires()
        {
            var expiry = new DateTime(2027, 3, 31);

            var valid = LicenseService.Evaluate(expiry, 30, new DateTime(2027, 2, 28));
            Assert.Equal(LicenseState.Valid, valid.State);
            Assert.Equal(31, valid.DaysLeft);

            var soon = LicenseService.Evaluate(expiry, 30, new DateTime(2027, 3, 1, 18, 0, 0));
            Assert.Equal(LicenseState.ExpiringSoon, soon.State);
            Assert.Equal(30, soon.DaysLeft);
            Assert.Equal(LicenseState.ExpiringSoon, LicenseService.Evaluate(expiry, 30, expiry).State);

            var expired = LicenseService.Evaluate(expiry, 30, new DateTime(2027, 4, 1));
            Assert.Equal(LicenseState.Expired, expired.State);
            Assert.Equal(0, expired.DaysLeft);
        }

        [Fact]
        public void LicenceCheckStopsAComponentWithAnErrorOnlyWhenExpired()
        {
            var expiry = new DateTime(2027, 3, 31);

            var component = new THERB_UI.Construction.ConstructionSetComponent();
            Assert.True(component.CheckAndReportLicense(expiry, 30, new DateTime(2027, 1, 1)));
            Assert.Empty(component.RuntimeMessages(GH_RuntimeMessageLevel.Warning));

            Assert.True(component.CheckAndReportLicense(expiry, 30, new DateTime(2027, 3, 21)));
            Assert.Contains("expire in 10 day(s)", component.RuntimeMessages(GH_RuntimeMessageLevel.Warning).Single());

            Assert.False(component.CheckAndReportLicense(expiry, 30, new DateTime(2027, 4, 2)));
            Assert.Contains("has expired", component.RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());
        }
    }
}
