/*
 * Checks that the ship sign material gets the plugin's replacement texture and that Korean text
 * renders at eighty percent of its set size. Textures are swapped only on sign materials with the
 * expected texture and size, and a second swap keeps the first replacement. Font reduction wraps
 * each mesh update and is undone afterwards, so the stored font size never changes. A label can be
 * exempted through the preserve hook, and the subtitle-named object is rendered at full size.
 */
using System;
using LCKP;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TextureFontTests
{
    /// <summary>
    /// Reads the main texture slot, which is where the replacement is placed.
    /// </summary>
    static Texture Swapped(Material material) { return material.GetTexture("_MainTex"); }

    [Fact]
    public void ListedMaterialsCarryThePluginsTexture()
    {
        Assert.Equal("LCKP.ShipSignTex", Swapped(Loaded.SignAtLoad).name);
        Material instance = Loaded.Sign("ShipSignMat (Instance)", 64, 32);
        // This 32 by 32 sign is not swapped, so texture size as well as name decides which
        // materials take the replacement.
        Material small = Loaded.Sign("ShipSignMat", 32, 32);
        SceneManager.LoadScene("Level");
        Assert.Same(Swapped(Loaded.SignAtLoad), Swapped(instance));
        Assert.Equal("ShipSignTex", Swapped(small).name);
        GrabbableObject item = HudTests.Scrap("Sign");
        MeshRenderer renderer = new GameObject("Mesh", item.gameObject).AddComponent<MeshRenderer>();
        // Of the two sign materials on a scrap item's renderer, only the one with the expected
        // texture name is replaced when the item starts.
        renderer.sharedMaterials = new[] { Loaded.Sign("ShipSignMat", 64, 32), Loaded.Sign("ShipSignMat", 64, 32, "OtherTex") };
        item.Start();
        Assert.Equal("LCKP.ShipSignTex", Swapped(renderer.sharedMaterials[0]).name);
        Assert.Equal("OtherTex", Swapped(renderer.sharedMaterials[1]).name);
        // Translating an already swapped material returns the same 64 by 32 texture object, so
        // repeated calls never stack replacements.
        Texture once = Swapped(instance);
        ScrapDisplayPlugin.TranslateVanillaMaterial(instance);
        Assert.Same(once, Swapped(instance));
        Assert.Equal((64, 32), (once.width, once.height));
    }

    [Fact]
    public void MaruBuriTextRendersAtEightyPercent()
    {
        Assert.False(TMP_Settings.matchMaterialPreset);
        // Both the UI label and the world-space label render at 32 for a set size of 40, and
        // fontSize still reads 40 after the mesh update and after a width query.
        foreach (TMP_Text label in new TMP_Text[] { new GameObject("Label").AddComponent<TextMeshProUGUI>(), new GameObject("World").AddComponent<TextMeshPro>() })
        {
            label.text = "안녕";
            label.fontSize = 40;
            label.ForceMeshUpdate();
            Assert.Equal(32, label.renderedFontSize);
            Assert.Equal(40, label.fontSize);
            Assert.Equal(32, label.GetPreferredWidth());
            Assert.Equal(40, label.fontSize);
        }
        TextMeshProUGUI subtitle = new GameObject("WKTP Subtitle Text").AddComponent<TextMeshProUGUI>();
        subtitle.text = "자막";
        subtitle.fontSize = 40;
        subtitle.ForceMeshUpdate();
        Assert.Equal(40, subtitle.renderedFontSize);
    }

    [Fact]
    public void FontSizesAreRestoredAndNeverScaledTwice()
    {
        TextMeshProUGUI label = new GameObject("Label").AddComponent<TextMeshProUGUI>();
        label.fontSize = 40;
        // A null text makes the mesh update throw, yet the set size is still 40 afterwards, so the
        // reduction is undone even when rendering fails.
        label.text = null;
        Assert.Throws<NullReferenceException>(label.ForceMeshUpdate);
        Assert.Equal(40, label.fontSize);
        label.text = "다시";
        // Begin and End bracket a manual render, and End receives the state that Begin returned.
        ScrapDisplayPlugin.BeginReducedFontRender(label, out ScrapDisplayPlugin.RenderFontSizeState state);
        label.ForceMeshUpdate();
        ScrapDisplayPlugin.EndReducedFontRender(label, state);
        Assert.Equal(32, label.renderedFontSize);
        Assert.Equal(40, label.fontSize);
        // The hook exempts only this label, and it is cleared in finally because it is static and
        // would otherwise affect later tests.
        LocalizationApi.PreserveFontSize = text => text == label;
        try { label.ForceMeshUpdate(); }
        finally { LocalizationApi.PreserveFontSize = null; }
        Assert.Equal(40, label.renderedFontSize);
    }

    /// <summary>
    /// The font line appears in the log only when the font-patcher settings file names the font
    /// folder.
    /// </summary>
    [Fact]
    public void FontPatchesNeedTheMaruBuriConfig()
    {
        Assert.DoesNotContain("MaruBuri", Loaded.RunExample("", new (string, string)[0]));
        Assert.Contains("MaruBuri text size: 80%", Loaded.RunExample("", new[] { ("lekakid.lcfontpatcher.cfg", "FontAssetsPath = FontPatcher\\MaruBuri\n") }));
    }
}
