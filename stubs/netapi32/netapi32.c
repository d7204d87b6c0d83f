/* Stand-in for the Windows network-browse calls of netapi32.dll that TM_OPCForm makes.
 * It answers one domain, WORKGROUP, and as that domain's workstation this machine's host name,
 * as SERVER_INFO_101 records with UTF-16 strings in one block that NetApiBufferFree frees. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <ctype.h>
#include <unistd.h>

#define SV_TYPE_WORKSTATION 0x00000001u
#define SV_TYPE_DOMAIN_ENUM 0x80000000u
#define PLATFORM_ID_NT 500

typedef struct {
	uint32_t sv101_platform_id;
	uint16_t *sv101_name;
	uint32_t sv101_version_major;
	uint32_t sv101_version_minor;
	uint32_t sv101_type;
	uint16_t *sv101_comment;
} SERVER_INFO_101;

static int equals_ignore_case(const uint16_t *wide, const char *text)
{
	if (wide == NULL) return 0;
	for (; *wide && *text; wide++, text++)
		if (*wide > 127 || tolower(*wide) != tolower((unsigned char)*text)) return 0;
	return *wide == 0 && *text == 0;
}

int NetServerEnum(const uint16_t *servername, int level, void **bufptr, int prefmaxlen,
	int *entriesread, int *totalentries, uint32_t servertype, const uint16_t *domain, int *resume_handle)
{
	char name[256] = "";
	SERVER_INFO_101 *info;
	uint16_t *text;
	size_t i, length;

	*bufptr = NULL;
	*entriesread = *totalentries = 0;
	if (servertype & SV_TYPE_DOMAIN_ENUM)
		strcpy(name, "WORKGROUP");
	else if ((servertype & SV_TYPE_WORKSTATION) && equals_ignore_case(domain, "WORKGROUP")) {
		gethostname(name, sizeof name - 1);
		name[strcspn(name, ".")] = 0;
	}
	if (name[0] == 0) return 0;

	length = strlen(name);
	info = calloc(1, sizeof *info + (length + 2) * sizeof(uint16_t));
	if (info == NULL) return 8; /* ERROR_NOT_ENOUGH_MEMORY */
	text = (uint16_t *)(info + 1);
	for (i = 0; i < length; i++) text[i] = (unsigned char)name[i];
	info->sv101_platform_id = PLATFORM_ID_NT;
	info->sv101_name = text;
	info->sv101_type = servertype;
	info->sv101_comment = text + length + 1;
	*bufptr = info;
	*entriesread = *totalentries = 1;
	return 0;
}

int NetApiBufferFree(void *buffer)
{
	free(buffer);
	return 0;
}
