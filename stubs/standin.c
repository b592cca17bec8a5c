/* Stand-in for the soccer server (built as server/rcssserver.exe) and for the teams' field
   players, goalie and coach (built as team/player, team/goalie and team/coach), hosts that
   these machines lack. It prints its own path, its arguments and its working folder on one
   line, then waits until it is killed. */
#include <stdio.h>
#include <unistd.h>

int main(int argc, char **argv)
{
    char cwd[4096];
    int i;

    printf("%s", argv[0]);
    for (i = 1; i < argc; i++)
        printf(" %s", argv[i]);
    printf(" (in %s)\n", getcwd(cwd, sizeof cwd));
    fflush(stdout);
    for (;;)
        pause();
}
