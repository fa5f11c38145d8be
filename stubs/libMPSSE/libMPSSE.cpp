// Stand-in for FTDI's libMPSSE (I2C and SPI over the two MPSSE channels of an FT2232H). The one
// device on the bus is a monitor: the bytes of a write go to a TCP stand-in monitor on 127.0.0.1
// at the port of FTDI_MONITOR_PORT (default 4568), and a read clocks out what the monitor has
// answered since, 0xFF once that runs out (an idle bus). On I2C the monitor answers at the 7-bit
// address FTDI_I2C_ADDRESS (default 32); other addresses are not acknowledged.
#include <arpa/inet.h>
#include <netinet/in.h>
#include <netinet/tcp.h>
#include <poll.h>
#include <sys/socket.h>
#include <unistd.h>
#include <cstdlib>
#include <cstring>

typedef unsigned int uint32;
enum { FT_OK, FT_INVALID_HANDLE, FT_DEVICE_NOT_FOUND, FT_DEVICE_NOT_OPENED, FT_IO_ERROR };

struct Channel
{
    int sock;
};

static int env(const char *name, int def)
{
    const char *v = getenv(name);
    return v && *v ? atoi(v) : def;
}

static int open_channel(uint32 index, void **handle)
{
    if (index > 1)
        return FT_DEVICE_NOT_FOUND;
    sockaddr_in addr = {};
    addr.sin_family = AF_INET;
    addr.sin_port = htons(env("FTDI_MONITOR_PORT", 4568));
    addr.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    int sock = socket(AF_INET, SOCK_STREAM, 0);
    if (connect(sock, (sockaddr *)&addr, sizeof(addr)) != 0)
    {
        close(sock);
        return FT_DEVICE_NOT_OPENED;
    }
    int one = 1;
    setsockopt(sock, IPPROTO_TCP, TCP_NODELAY, &one, sizeof(one));
    *handle = new Channel { sock };
    return FT_OK;
}

static int close_channel(void *handle)
{
    if (!handle)
        return FT_INVALID_HANDLE;
    close(((Channel *)handle)->sock);
    delete (Channel *)handle;
    return FT_OK;
}

// A write starts a new transaction: what the monitor said before is dropped.
static int write_bus(void *handle, const unsigned char *buffer, uint32 size, uint32 *transferred)
{
    if (!handle)
        return FT_INVALID_HANDLE;
    int sock = ((Channel *)handle)->sock;
    unsigned char old[4096];
    while (recv(sock, old, sizeof(old), MSG_DONTWAIT) > 0)
        ;
    ssize_t n = send(sock, buffer, size, MSG_NOSIGNAL);
    if (n < 0)
        return FT_IO_ERROR;
    *transferred = (uint32)n;
    return FT_OK;
}

// Takes the monitor's answer until size bytes are there or it pauses for 50 ms (500 ms for the
// first byte), then fills the rest with 0xFF.
static int read_bus(void *handle, unsigned char *buffer, uint32 size, uint32 *transferred)
{
    if (!handle)
        return FT_INVALID_HANDLE;
    pollfd p = { ((Channel *)handle)->sock, POLLIN, 0 };
    uint32 got = 0;
    while (got < size && poll(&p, 1, got == 0 ? 500 : 50) > 0)
    {
        ssize_t n = recv(p.fd, buffer + got, size - got, 0);
        if (n <= 0)
            break;
        got += (uint32)n;
    }
    memset(buffer + got, 0xFF, size - got);
    *transferred = size;
    return FT_OK;
}

extern "C" {

void Init_libMPSSE()
{
}

int I2C_GetNumChannels(uint32 *num)
{
    *num = 2;
    return FT_OK;
}

int I2C_OpenChannel(uint32 index, void **handle)
{
    return open_channel(index, handle);
}

int I2C_InitChannel(void *handle, void *config)
{
    return handle ? FT_OK : FT_INVALID_HANDLE;
}

int I2C_CloseChannel(void *handle)
{
    return close_channel(handle);
}

int I2C_DeviceWrite(void *handle, uint32 address, uint32 size, unsigned char *buffer, uint32 *transferred, uint32 options)
{
    *transferred = 0;
    if (address != (uint32)env("FTDI_I2C_ADDRESS", 32))
        return FT_DEVICE_NOT_FOUND;
    return write_bus(handle, buffer, size, transferred);
}

int I2C_DeviceRead(void *handle, uint32 address, uint32 size, unsigned char *buffer, uint32 *transferred, uint32 options)
{
    *transferred = 0;
    if (address != (uint32)env("FTDI_I2C_ADDRESS", 32))
        return FT_DEVICE_NOT_FOUND;
    return read_bus(handle, buffer, size, transferred);
}

int SPI_GetNumChannels(uint32 *num)
{
    *num = 2;
    return FT_OK;
}

int SPI_OpenChannel(uint32 index, void **handle)
{
    return open_channel(index, handle);
}

int SPI_InitChannel(void *handle, void *config)
{
    return handle ? FT_OK : FT_INVALID_HANDLE;
}

int SPI_CloseChannel(void *handle)
{
    return close_channel(handle);
}

int SPI_Write(void *handle, unsigned char *buffer, uint32 size, uint32 *transferred, uint32 options)
{
    return write_bus(handle, buffer, size, transferred);
}

int SPI_Read(void *handle, unsigned char *buffer, uint32 size, uint32 *transferred, uint32 options)
{
    return read_bus(handle, buffer, size, transferred);
}

}
