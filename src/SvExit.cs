/*
 * Server-side exit portal that adds nothing to SvPortal.
 */
using UnityEngine;

public class SvExit : SvPortal
{
}
