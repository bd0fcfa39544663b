/*
 * Stand-in for the Windows sound device (winmm.dll), which does not exist here.
 * SoundPlayer.cs P/Invokes PlaySound from "winmm.dll"; Mono probes libwinmm.so beside
 * the exe, which the build makes from this file. No sound is played: the call is
 * taken and the file it was asked to play is reported on stderr.
 */
#include <stdio.h>

int PlaySound(const char *name, void *module, unsigned int flags)
{
	fprintf(stderr, "PlaySound: %s\n", name ? name : "(null)");
	return 1;
}
