/*
 * 替身:CCLink板卡驱动MDFUNC32的替身,不是真正的驱动。
 * 本机没有CCLink板卡和驱动,这个小C库导出库里声明的七个函数,在自己的内存里完成打开、读写和置位复位。
 * 只有一块板卡,通道为0x97,打开所得的路径为PATH;每种软元件一个站的内存,不区分网络号和站号。
 * M区(0x16)是位软元件,软元件号为位号;其他软元件都是字软元件,软元件号为寄存器号。
 */
#define CHANNEL 0x97
#define PATH 1 /* 打开通道所得的路径,与通道号不同 */
#define BIT_DEVICE 0x16
#define WORDS 1024 /* 每种软元件的字数 */
#define TYPES 32   /* 最多的软元件种类 */

/* 失败代码 */
#define ERR_CHANNEL 1  /* 没有该通道 */
#define ERR_PATH 2     /* 通道未打开 */
#define ERR_SIZE 3     /* 字节数不是不小于2的偶数 */
#define ERR_RANGE 4    /* 超出软元件范围 */
#define ERR_DEVICE 5   /* 不是位软元件 */
#define ERR_TYPES 6    /* 软元件种类超出替身的容量 */
#define ERR_OPENED 66  /* 通道已打开 */

static int opened, lastFailed;
static struct { int used, type; unsigned short words[WORDS]; } devices[TYPES];

static unsigned short *memory(int devType)
{
    for (int i = 0; i < TYPES; i++) {
        if (!devices[i].used) {
            devices[i].used = 1;
            devices[i].type = devType;
        }
        if (devices[i].type == devType)
            return devices[i].words;
    }
    return 0;
}

static int getBit(const unsigned short *words, int bit) { return words[bit / 16] >> bit % 16 & 1; }

static void putBit(unsigned short *words, int bit, int value)
{
    if (value)
        words[bit / 16] |= 1 << bit % 16;
    else
        words[bit / 16] &= ~(1 << bit % 16);
}

/* 记下本次调用是否失败,板卡LED显示 */
static int done(int code)
{
    lastFailed = code != 0;
    return code;
}

int mdOpen(short chan, short mode, int *path)
{
    if (chan != CHANNEL)
        return ERR_CHANNEL;
    *path = PATH;
    if (opened)
        return ERR_OPENED;
    opened = 1;
    return done(0);
}

int mdClose(int path)
{
    if (!opened || path != PATH)
        return ERR_PATH;
    opened = 0;
    return 0;
}

int mdBdLedRead(int path, short *data)
{
    if (!opened || path != PATH)
        return ERR_PATH;
    for (int i = 0; i < 6; i++)
        data[i] = 0;
    data[0] = 1 | lastFailed << 1;
    return 0;
}

/* 批量读写:size为字节数,位软元件从devNo位起每字16位,字软元件从devNo号寄存器起每字一个寄存器 */
static int transfer(int path, int devType, int devNo, int *size, short *data, int send)
{
    if (!opened || path != PATH)
        return ERR_PATH;
    unsigned short *words = memory(devType);
    int start = devType == BIT_DEVICE ? devNo : devNo * 16;
    int count = *size / 2 * 16;
    if (*size < 2 || *size % 2)
        return done(ERR_SIZE);
    if (!words)
        return done(ERR_TYPES);
    if (devNo < 0 || start + count > WORDS * 16)
        return done(ERR_RANGE);
    for (int i = 0; i < count; i++) {
        if (send)
            putBit(words, start + i, getBit((unsigned short *)data, i));
        else
            putBit((unsigned short *)data, i, getBit(words, start + i));
    }
    return done(0);
}

int mdReceiveEx(int path, int netNo, int stNo, int devType, int devNo, int *size, short *data)
{
    return transfer(path, devType, devNo, size, data, 0);
}

int mdSendEx(int path, int netNo, int stNo, int devType, int devNo, int *size, short *data)
{
    return transfer(path, devType, devNo, size, data, 1);
}

/* 位软元件的一位置位或复位 */
static int setBit(int path, int devType, int devNo, int value)
{
    if (!opened || path != PATH)
        return ERR_PATH;
    if (devType != BIT_DEVICE)
        return done(ERR_DEVICE);
    if (devNo < 0 || devNo >= WORDS * 16)
        return done(ERR_RANGE);
    putBit(memory(devType), devNo, value);
    return done(0);
}

int mdDevSetEx(int path, int netNo, int stNo, int devType, int devNo) { return setBit(path, devType, devNo, 1); }

int mdDevRstEx(int path, int netNo, int stNo, int devType, int devNo) { return setBit(path, devType, devNo, 0); }
