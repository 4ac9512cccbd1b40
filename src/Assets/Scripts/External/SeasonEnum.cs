/*
 * Seasons as bit flags, so SUMMER | WINTER gives 3.
 */
using System;

[Flags]
public enum SeasonEnum
{
    SUMMER = 1,
    WINTER = 2
}
