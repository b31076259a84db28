// Stand-in for the Wine gomoku engine, which can't be had here. It keeps the board it is told and
// answers with the empty point that best lengthens its own line or blocks the player's.
namespace WineAI {
    public static class WineClient {
        const int SIZE = 15;
        const int PLAYER = 1, COMPUTER = 2;
        static int[,] board = new int[SIZE, SIZE];

        public static void newGame() {
            board = new int[SIZE, SIZE];
        }

        /// <summary>The player's move.</summary>
        public static void input(int x, int y) {
            board[x, y] = PLAYER;
        }

        /// <summary>The computer's answer, which it keeps as its own stone.</summary>
        public static void output(out int x, out int y) {
            x = -1;
            y = -1;
            long best = -1;
            for (int i = 0; i < SIZE; i++) {
                for (int j = 0; j < SIZE; j++) {
                    if (board[i, j] != 0) {
                        continue;
                    }
                    // Lengthening its own line weighs twice as much as blocking one as long.
                    long score = 2 * value(i, j, COMPUTER) + value(i, j, PLAYER);
                    if (score > best) {
                        best = score;
                        x = i;
                        y = j;
                    }
                }
            }
            if (x >= 0) {
                board[x, y] = COMPUTER;
            }
        }

        /// <summary>What a stone of color at x, y makes: 10^run in each direction, more with open ends.</summary>
        static long value(int x, int y, int color) {
            int[,] directions = { { 1, 0 }, { 0, 1 }, { 1, 1 }, { 1, -1 } };
            long total = 0;
            for (int d = 0; d < 4; d++) {
                int run = 0;
                int open = 0;
                for (int side = -1; side <= 1; side += 2) {
                    int i = x + side * directions[d, 0];
                    int j = y + side * directions[d, 1];
                    while (i >= 0 && i < SIZE && j >= 0 && j < SIZE && board[i, j] == color) {
                        run++;
                        i += side * directions[d, 0];
                        j += side * directions[d, 1];
                    }
                    if (i >= 0 && i < SIZE && j >= 0 && j < SIZE && board[i, j] == 0) {
                        open++;
                    }
                }
                total += run >= 4 ? 1000000000L : (long)System.Math.Pow(10, run) * (open + 1);
            }
            return total;
        }
    }
}
