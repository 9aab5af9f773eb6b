/*
 * Checks PCBStruct's parsing of PCBA names: validity, whether the name is already in standard
 * form, first-revision status, and the PCB name and revision it extracts.
 */
using PCBRevision;
using Xunit;

/// <summary>
/// The PCBA naming rules.
/// </summary>
public class FormsTests
{
    [Theory]
    [InlineData("JALVEVIK123_01_01A", true, true, true, "JALVEVIK123_01", "01A")]
    [InlineData("JALVEVIK123_02_02B", true, true, false, "JALVEVIK123_02", "02B")]
    [InlineData("jalvevik123_2_2b", true, false, false, "JALVEVIK123_02", "02B")]
    [InlineData("JALVEVIK123_01_01A_old", true, false, true, "JALVEVIK123_01", "01A")]
    [InlineData("JALVEVIK123_01A", false, false, false, null, null)]
    public void PCBNamesFollowTheStandardSyntax(string x_strName, bool x_bValid, bool x_bStandard, bool x_bFirstRev, string x_strPCB, string x_strRev)
    {
        PCBStruct l_pcb = new PCBStruct(x_strName);
        Assert.Equal(x_bValid, l_pcb.IsValid);
        // Standard means the name equals the one PCBStruct rebuilds; lower case, short numbers or
        // a suffix make it differ.
        Assert.Equal(x_bStandard, x_strName == l_pcb.PCBAFullName);
        Assert.Equal(x_bFirstRev, l_pcb.IsFirstRev);
        Assert.Equal(x_strPCB, l_pcb.PCBFullName);
        Assert.Equal(x_strRev, l_pcb.PCBARev);
    }
}
