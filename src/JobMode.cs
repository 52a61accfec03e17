/*
 * Whether a job runs in manual or auto mode, Manual being zero.
 */
using System.Runtime.CompilerServices;

public enum JobMode
{
	Manual,
	Auto
}
