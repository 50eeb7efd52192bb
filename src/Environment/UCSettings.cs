/*
 * Declares a settings type that adds nothing to Settings.
 */
using System;

namespace Rendavan.Environment
{
    public class UCSettings : Settings
    {
    }
}
