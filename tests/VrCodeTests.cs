using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Xunit;

public class VrCodeTests
{
    // VR_CODE is an embedded interop type that the compiler hides from referencing assemblies, so it is loaded by name.
    [Fact]
    public void KeepsTheToolkitsIdentityAndNumbering()
    {
        Type type = Assembly.Load("rzdcxLib").GetType("rzdcxLib.VR_CODE", true);
        TypeIdentifierAttribute identifier = type.GetCustomAttribute<TypeIdentifierAttribute>();
        Assert.Equal("17065994-85b5-4d8d-adc5-8402d27ee5c8", identifier.Scope);
        Assert.Equal("rzdcxLib.VR_CODE", identifier.Identifier);

        FieldInfo[] members = type.GetFields(BindingFlags.Public | BindingFlags.Static);
        Assert.Equal(44, members.Length);
        for (int i = 0; i < members.Length; i++)
            Assert.Equal(i, (int)members[i].GetValue(null));
        Assert.Equal(40, (int)Enum.Parse(type, "VR_CODE_UN"));
        Assert.Equal(43, (int)Enum.Parse(type, "VR_CODE_UNKNOWN2B"));
    }
}
