/*
 * A MAUI Entry subclass that adds no behaviour of its own to the base control.
 */
using Microsoft.Maui.Controls;

namespace LanvoTro.UI.Pages;

public class CustomEntry : Entry
{
    public CustomEntry()
    {
    }
}
